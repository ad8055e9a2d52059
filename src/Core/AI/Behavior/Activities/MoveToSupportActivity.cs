using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public class MoveToSupportActivity : UnitActivity
    {
        public MoveToSupportActivity(UnitPerspective unitPerspective, Intel.FieldScore.Weights avoidlethal) { throw new NotImplementedException(); }
    }
}
