using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public class MoveToAttackActivity : UnitActivity
    {
        public MoveToAttackActivity(UnitPerspective unitPerspective, Intel.FieldScore.Weights avoidlethal) { throw new NotImplementedException(); }

        public MoveToAttackActivity(UnitPerspective unitPerspective, Priorities retreatToSafety, Intel.FieldScore.Weights supportAttack) { throw new NotImplementedException(); }
    }
}
