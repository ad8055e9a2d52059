namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public class NamedEventTriggerEvent : GalsaNia.BW.Game.Core.Triggers.TriggerEvent
    {
        public string Event { get; set; }
    }
}
