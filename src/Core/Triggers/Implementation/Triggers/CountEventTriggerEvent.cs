namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public class CountEventTriggerEvent : CompositeTriggerEvent
    {
        public int TargetCount { get; set; }
        public int Count { get; set; }
    }
}
