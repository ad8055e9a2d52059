using GalsaNia.BW.Game.Core.EventArguments;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Counts the firings of its sub-events and fires when the count reaches TargetCount.
    /// </summary>
    public class CountEventTriggerEvent : CompositeTriggerEvent
    {
        public int TargetCount { get; set; }
        public int Count { get; set; }

        protected override void OnSubEventTriggered(TriggerEvent e, IEventContext c)
        {
            base.OnSubEventTriggered(e, c);
            Count++;
            if (Count == TargetCount)
                OnTriggered(new ItemEventArgs<IEventContext>(c));
        }

        public override string ToString()
        {
            return string.Format("Events counted {0} of {1} times", Count, TargetCount);
        }
    }
}
