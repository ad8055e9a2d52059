using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public class FieldDiscoveredTriggerEvent : GalsaNia.BW.Game.Core.Triggers.TriggerEvent
    {
        public int Team { get; set; }
        public LinkedList<Hex> ValidHexes { get; set; }
    }
}
