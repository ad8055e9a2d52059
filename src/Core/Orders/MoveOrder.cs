/*
 * Orders a unit along a path of hexes. The path is written as a "path" node holding one "hex"
 * child per step, and read back in the same order into a list.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class MoveOrder : Order
    {
        public MoveOrder()
        {
        }

        public MoveOrder(Units.Unit unit, List<Hex> path) : base(unit)
        {
            MovePath = path;
        }

        public IEnumerable<Hex> MovePath { get; set; }

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            IGraphSerializer pathNode = orderNode.CreateChildNode("path");
            // Each step becomes a "hex" child, in path order.
            foreach (Hex hex in MovePath)
                SerializeHex(pathNode, "hex", hex);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            // Select keeps document order, so the rebuilt path runs in the same direction. ToList
            // stores a finished list rather than a query over the node.
            MovePath = orderNode.GetChildNode("path").GetChildNodes("hex").Select(DeserializeHex).ToList();
        }
    }
}
