namespace GalsaNia.BW.Game.Core.Orders
{
    public class CoupleUnitOrder : Order
    {
        public CoupleUnitOrder(Units.Unit unit1, Units.Unit unit2) { }

        public Units.Unit UnitToCoupleTo { get; set; }
    }
}
