using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public class MoveActivity : UnitActivity
    {
        public MoveActivity(UnitPerspective unitPerspective, Priorities retreatToSafety, Intel.FieldScore.Weights retreatDirection) { throw new NotImplementedException(); }
    }
}
