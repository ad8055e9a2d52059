using System;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class PlaceBeacon : GalsaNia.BW.Game.Core.Triggers.Action
    {
        public Hex Position { get; set; }
        public int VisionPoints { get; set; }
        public int Team { get; set; }
        public string ID { get; set; }
        public bool Remove { get; set; }

        public override void Execute(Triggers.IEventContext e) { throw new NotImplementedException(); }
    }
}
