namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnloadUnitOrder : Order
    {
        public UnloadUnitOrder()
        {
        }

        public UnloadUnitOrder(Units.Unit containerUnit, Units.Unit unitToUnload, Hex targetField) : base(containerUnit)
        {
            UnitToUnload = unitToUnload;
            TargetField = targetField;
        }

        public Units.Unit UnitToUnload { get; set; }
        public Hex TargetField { get; set; }
    }
}
