namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnitEffectOrder : Order
    {
        public UnitEffectOrder(Units.Unit executer, string effect, Units.Unit triggeringUnit) { }

        public string Effect { get; set; }
        public bool Pending { get; set; }
        public GalsaNia.BW.Game.Core.Units.Unit TriggeringUnit { get; set; }
    }
}
