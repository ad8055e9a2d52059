using System;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class EndMission : GalsaNia.BW.Game.Core.Triggers.Action
    {
        public int Team { get; set; }
        public bool Success { get; set; }

        public override void Execute(Triggers.IEventContext e) { throw new NotImplementedException(); }
    }
}
