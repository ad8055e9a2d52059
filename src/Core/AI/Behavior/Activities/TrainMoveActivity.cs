using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public class TrainMoveActivity : UnitActivity
    {
        public TrainMoveActivity(UnitPerspective unitPerspective, Priorities retreatToSafety, Intel.FieldScore.Weights safety) { throw new NotImplementedException(); }
    }
}
