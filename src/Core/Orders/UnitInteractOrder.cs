namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnitInteractOrder : InteractOrder
    {
        public enum UnitInteractPhase
        {
            Init,
            Main,
            Pre,
            Post,
            Close
        }

        public UnitInteractOrder()
        {
        }

        public UnitInteractOrder(Units.Unit unit, Units.Unit targetUnit) : base(unit)
        {
            TargetUnit = targetUnit;
        }

        public GalsaNia.BW.Game.Core.Units.Unit TargetUnit { get; set; }
        public UnitInteractPhase Phase { get; set; }
    }
}
