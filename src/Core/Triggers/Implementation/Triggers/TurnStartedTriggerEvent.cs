namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public class TurnStartedTriggerEvent : GalsaNia.BW.Game.Core.Triggers.TriggerEvent
    {
        public int Team { get; set; }
        public int Round { get; set; }
    }
}
