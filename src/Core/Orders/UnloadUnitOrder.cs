namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnloadUnitOrder : Order
    {
        public UnloadUnitOrder(Units.Unit containerUnit, Units.Unit unitToUnload, Hex mouseOverHex) { }

        public bool Pending { get; set; }
        public Units.Unit UnitToUnload { get; set; }
        public Hex TargetField { get; set; }
    }
}
