namespace GalsaNia.BW.Game.Core.Orders
{
    public class CoupleUnitOrder : Order
    {
        public CoupleUnitOrder()
        {
        }

        public CoupleUnitOrder(Units.Unit unit, Units.Unit unitToCoupleTo) : base(unit)
        {
            UnitToCoupleTo = unitToCoupleTo;
        }

        public Units.Unit UnitToCoupleTo { get; set; }
    }
}
