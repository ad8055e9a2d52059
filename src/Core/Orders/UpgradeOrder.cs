namespace GalsaNia.BW.Game.Core.Orders
{
    public class UpgradeOrder : Order
    {
        public UpgradeOrder()
        {
        }

        public UpgradeOrder(Units.Unit unit, string upgrade) : base(unit)
        {
            Upgrade = upgrade;
        }

        /// <summary>
        /// The key of the upgrade in the unit's upgrade scheme.
        /// </summary>
        public string Upgrade { get; set; }
    }
}
