using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public class TrainCoupleActivity : UnitActivity
    {
        public TrainCoupleActivity(UnitPerspective unitPerspective, Priorities takeover) { throw new NotImplementedException(); }
    }
}
