namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public class AllDestroyedTriggerEvent : GalsaNia.BW.Game.Core.Triggers.TriggerEvent
    {
        public Units.Filter.IUnitFilter UnitFilter { get; set; }
    }
}
