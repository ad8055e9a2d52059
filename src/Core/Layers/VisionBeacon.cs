using System;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class VisionBeacon : VisibilityLayer.IViewer
    {
        public VisionBeacon() { }

        public VisionBeacon(int v) { }

        public Hex Position { get; set; }
        public int VisionPoints { get; set; }
        public int UntilTurn { get; set; }
        public string ID { get; set; }

        public Hex LastPosition => throw new NotImplementedException();
    }
}
