namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnitInteractOrder : InteractOrder
    {
        public UnitInteractOrder(Units.Unit unit, Units.Unit targetUnit) { }

        public GalsaNia.BW.Game.Core.Units.Unit TargetUnit { get; set; }
        public bool Pending { get; set; }
        public UnitInteractPhase Phase { get; set; }

        public enum UnitInteractPhase {
            Init,
            Main,
            Pre,
            Post,
            Close
        }
    }
}
