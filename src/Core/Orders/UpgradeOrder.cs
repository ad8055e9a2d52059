/*
 * Orders a unit to apply an upgrade named by a key string. The key is stored in the "upgrade"
 * attribute alongside the base order fields.
 */
using GalsaNia.BW.Game.Core.Resources;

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

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            // The key is stored as text, so it needs no registry lookup when the order runs.
            orderNode.SetAttribute("upgrade", Upgrade);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            // A node without "upgrade" loads an empty key.
            Upgrade = orderNode.GetAttribute("upgrade", "");
        }
    }
}
