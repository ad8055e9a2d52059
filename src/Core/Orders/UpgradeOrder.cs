namespace GalsaNia.BW.Game.Core.Orders
{
    public class UpgradeOrder : Order
    {
        public UpgradeOrder(Units.Unit unit, string v) { }
    }
}
