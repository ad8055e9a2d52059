using System;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class TriggerLayer : HexMap<TriggerField>
    {
        public TriggerLayer(Game.GameProcessor processor) { throw new NotImplementedException(); }

        public TriggerField Global { get; set; }

        public void FireFieldDiscovered(Hex field, int v) { throw new NotImplementedException(); }
    }
}
