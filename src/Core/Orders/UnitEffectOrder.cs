namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnitEffectOrder : Order
    {
        public UnitEffectOrder()
        {
        }

        public UnitEffectOrder(Units.Unit executer, string effect, Units.Unit triggeringUnit) : base(executer)
        {
            Effect = effect;
            TriggeringUnit = triggeringUnit;
        }

        public string Effect { get; set; }
        public GalsaNia.BW.Game.Core.Units.Unit TriggeringUnit { get; set; }
    }
}
