namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public class VariableChangedTriggerEvent : GalsaNia.BW.Game.Core.Triggers.TriggerEvent
    {
        public string Variable { get; set; }
        public int Value { get; set; }
    }
}
