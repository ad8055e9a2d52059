using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class ChangeGround : GalsaNia.BW.Game.Core.Triggers.Action
    {
        public int GroundID { get; set; }
        public List<Hex> Fields { get; set; }

        public override void Execute(Triggers.IEventContext e) { throw new NotImplementedException(); }
    }
}
