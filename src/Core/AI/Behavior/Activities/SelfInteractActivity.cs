using System;

namespace GalsaNia.BW.Game.Core.AI.Behavior.Activities
{
    public class SelfInteractActivity : UnitActivity
    {
        public SelfInteractActivity(UnitPerspective unitPerspective) { throw new NotImplementedException(); }
    }
}
