using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public class AttackActivity : UnitActivity
    {
        public AttackActivity(UnitPerspective unitPerspective, Intel.FieldScore.Weights avoidlethal) { throw new NotImplementedException(); }
    }
}
