/*
 * Builds direction-aware navigation nodes over a NavLayer and yields, for a given node, the
 * neighbouring nodes reachable from it. GetLinks picks three candidate directions from the node's
 * own direction, lets Validate filter each neighbour hex, and obtains nodes through
 * getDirectedNavNode. getDirectedNavNode caches nodes in a dictionary by key, so repeated lookups
 * of the same position and direction return the same instance. The constructor that takes another
 * provider shares that provider's dictionary, so both hand out the same node objects.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class DirectedLinkProvider : ILinkProvider<NavLayer.DirectedNavNode>
    {
        private Dictionary<string, NavLayer.DirectedNavNode> _directedNavNodes;
        protected NavLayer _navLayer;
        protected bool _limited;

        public IEnumerable<NavLayer.DirectedNavNode> NavNodes { get { return _directedNavNodes.Values; } }

        public DirectedLinkProvider(NavLayer layer, bool limited)
        {
            _navLayer = layer;
            _limited = limited;
            _directedNavNodes = new Dictionary<string, NavLayer.DirectedNavNode>();
        }

        public DirectedLinkProvider(NavLayer navLayer, bool limited, DirectedLinkProvider provider)
        {
            _navLayer = navLayer;
            _limited = limited;
            _directedNavNodes = provider._directedNavNodes;
        }

        public IEnumerable<NavLayer.DirectedNavNode> GetLinks(NavLayer.DirectedNavNode node)
        {
            var links = new List<NavLayer.DirectedNavNode>();

            var position = node.Field;
            if (_limited)
            {
                for (int dirIncr = -1; dirIncr < 2; dirIncr++)
                {
                    // Limited mode allows only a turn of one step either way or straight on, and
                    // the new node's direction is the travel direction. The +6 keeps the value
                    // non-negative: with Dir 0 the candidates are (0-1+6)%6=5, then 0, then 1.
                    var direction = (SegmentDirection)(((int)node.Dir + dirIncr + 6) % 6);
                    var nextHex = position.GetNeighbour(direction);
                    if (!Validate(node, nextHex)) continue;
                    var nextNode = getDirectedNavNode(nextHex, direction, true);
                    if (nextNode != null) links.Add(nextNode);
                }
            }
            else
            {
                // Unlimited mode takes offsets 2, 3 and 4, the three directions facing away from
                // node.Dir; with Dir 0 these are 2, 3 and 4, and with Dir 5 they are 1, 2 and 3.
                for (int dirIncr = 2; dirIncr < 5; dirIncr++)
                {
                    var direction = (SegmentDirection)(((int)node.Dir + dirIncr) % 6);
                    var nextHex = position.GetNeighbour(direction);
                    if (!Validate(node, nextHex)) continue;
                    // Here the node's direction is what nextHex.GetDirection returns for the
                    // current position, not the direction just stepped in.
                    var nextNode = getDirectedNavNode(nextHex, nextHex.GetDirection(position), true);
                    if (nextNode != null) links.Add(nextNode);
                }
            }

            return links;
        }
        /// <summary>
        /// Base check lets every neighbour through; overrides can reject hexes before a node is
        /// looked up or created.
        /// </summary>
        protected virtual bool Validate(NavLayer.DirectedNavNode node, Hex nextHex)
        {
            return true;
        }

        public NavLayer.DirectedNavNode getDirectedNavNode(Hex position, SegmentDirection dir, bool createIfNotExists)
        {
            var node = _navLayer[position];
            // Hexes without a node in the nav layer give no directed node, so GetLinks drops them.
            if (node == null) return null;

            var dnode = new NavLayer.DirectedNavNode(position.X, position.Y, dir, node);
            // A fresh candidate starts at int.MaxValue; if the key is already cached, the
            // candidate is discarded and the cached node keeps its current cost.
            dnode.CombinedCost = int.MaxValue;

            String key = dnode.GetKey();
            if (_directedNavNodes.ContainsKey(key)) return _directedNavNodes[key];
            if (!createIfNotExists) return null;

            _directedNavNodes[key] = dnode;
            return dnode;
        }
    }
}
