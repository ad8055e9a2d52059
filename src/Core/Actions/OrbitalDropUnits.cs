using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class OrbitalDropUnits : GalsaNia.BW.Game.Core.Triggers.Action
    {
        public int Team { get; set; }
        public Hex Field { get; set; }
        public List<string> SquadTemplateNames { get; set; }
        public string SquadName { get; set; }

        public override void Execute(Triggers.IEventContext e) { throw new NotImplementedException(); }
    }
}
