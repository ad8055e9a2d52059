using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.EventArguments;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Fires once, when every sub-event has fired at least once; TriggeredList keeps one flag per
    /// sub-event, in order, so a saved game resumes where it was.
    /// </summary>
    public class AllTriggeredTriggerEvent : CompositeTriggerEvent
    {
        public List<bool> TriggeredList { get; set; }
        public bool AllTriggered { get; set; }

        public AllTriggeredTriggerEvent()
        {
            TriggeredList = new List<bool>();
        }

        public override void AddSubEvent(TriggerEvent @event)
        {
            base.AddSubEvent(@event);
            TriggeredList.Add(false);
        }

        public override void RemoveSubEvent(TriggerEvent @event)
        {
            int index = SubEventsInternal.IndexOf(@event);
            base.RemoveSubEvent(@event);
            if (index >= 0 && index < TriggeredList.Count)
                TriggeredList.RemoveAt(index);
        }

        protected override void OnSubEventTriggered(TriggerEvent e, IEventContext c)
        {
            base.OnSubEventTriggered(e, c);
            if (AllTriggered)
                return;

            int index = SubEventsInternal.IndexOf(e);
            // A map written by hand may list fewer flags than sub-events.
            while (TriggeredList.Count < SubEventsInternal.Count)
                TriggeredList.Add(false);
            TriggeredList[index] = true;

            if (TriggeredList.All(each => each))
            {
                AllTriggered = true;
                OnTriggered(new ItemEventArgs<IEventContext>(c));
            }
        }

        public override string ToString()
        {
            return string.Format("All of {0} events triggered", SubEventsInternal.Count);
        }
    }
}
