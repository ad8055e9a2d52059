/*
 * Validates path steps for a unit that occupies a chain of hexes, rejecting moves into hexes its
 * body still covers. Validate checks the initial body chain against how far the path has come,
 * then rejects re-entering a path hex visited fewer hops ago than the unit's length.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class MultiHexUnitDirectedLinkProvider : DirectedLinkProvider
    {
        List<Hex> _unitFieldChain;
        int _unitLength;

        public MultiHexUnitDirectedLinkProvider(NavLayer layer, bool limited, IEnumerable<Hex> unitFieldChain)
            : base(layer, limited)
        {
            _unitFieldChain = new List<Hex>(unitFieldChain);
            _unitLength = unitFieldChain.Count();
        }

        public MultiHexUnitDirectedLinkProvider(NavLayer layer, bool forward, DirectedLinkProvider provider, IEnumerable<Hex> unitFieldChain)
            : base(layer, forward, provider)
        {
            _unitFieldChain = new List<Hex>(unitFieldChain);
            _unitLength = unitFieldChain.Count();
        }

        protected override bool Validate(NavLayer.DirectedNavNode node, Hex nextHex)
        {
            var pathLength = getPathLength(node);
            // Example: with a chain of 3 and a path length of 1, i starts at 1, so chain entries 1
            // and 0 are checked. Each extra path node drops the highest remaining index from the
            // check.
            int i = _unitLength - 1 - pathLength;
            for (; i >= 0; i--)
            {
                if (_unitFieldChain[i] == nextHex)
                {
                    return false;
                }
            }
            // For example, with a unit length of 3, returning to a hex 2 hops back is rejected,
            // while 3 or more hops, or never visited (-1), is allowed.
            int hoplastVisit = getHopsSinceLastVisit(node, nextHex,1);
            if (hoplastVisit > 0 && hoplastVisit < _unitLength)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Counts the node and all its predecessors, so a lone start node gives 1 and null gives 0.
        /// </summary>
        private int getPathLength(NavLayer.INavNode node)
        {
            int length = 0;
            while (node != null)
            {
                node = node.Previous;
                length++;
            }
            return length;
        }

        /// <summary>
        /// Walks back from the given node, starting at hops, and returns the count at the first
        /// node on nextHex, or -1 if none is found.
        /// </summary>
        private int getHopsSinceLastVisit(NavLayer.INavNode node, Hex nextHex, int hops)
        {
            if (node == null)
                return -1;
            if (node.Field == nextHex)
                return hops;
            return getHopsSinceLastVisit(node.Previous, nextHex, hops + 1);
        }
    }
}
