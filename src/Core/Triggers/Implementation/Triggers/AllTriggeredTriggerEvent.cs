using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public class AllTriggeredTriggerEvent : CompositeTriggerEvent
    {
        public List<bool> TriggeredList { get; set; }
        public bool AllTriggered { get; set; }
    }
}
