/*
 * Holds the hex grid that ground pathfinding runs on: one NavNode per cell, each linked to its
 * non-border neighbours, with blockers attached per cell to report who may stand there. Flood runs
 * a breadth-first relaxation from one start and leaves each node's cost and predecessor on the
 * node, so Backtrack can rebuild the path afterwards. A dirty rectangle records which cells hold
 * search state, and Clear resets only that rectangle before the next Flood. CalculateDistanceField
 * runs a multi-start search in its own dictionary, and InternalFlood runs the same relaxation over
 * any node type through an ILinkProvider.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class NavLayer : HexMap<NavLayer.NavNode>
    {
        /// <summary>
        /// Default entry cost of a node; with a one-step entry cost of 10, a neighbour of the start
        /// ends at CombinedCost 10.
        /// </summary>
        public const int MIN_COST = 10;
        /// <summary>
        /// Width of the border ring whose cells are never link targets, so searches cannot step
        /// onto them.
        /// </summary>
        public readonly int Margin = 1;

        /// <summary>
        /// Values are single bits, but the enum has no [Flags] attribute; BLOCKED_FOR_ALL sets the
        /// low 24 bits.
        /// </summary>
        public enum BlockFlags
        {
            BLOCKED_FOR_GROUND = 1,
            BLOCKED_FOR_SEA = 1 << 1,
            BLOCKED_FOR_AIR = 1 << 2,
            BLOCKED_FOR_ALL = 0xFFFFFF,
        }

        [Flags]
        public enum FieldOccupationFlags
        {
            NONE = 0,
            BLOCKED = 1,
            PASSABLE_UNIT = 1 << 1,
            CONTAINER_UNIT = 1 << 2,
            HIDDEN_UNIT = 1 << 3,
            HITCHED_UNIT = 1 << 4,
            /// <summary>
            /// Alias for BLOCKED, so callers can test passability without naming the bit.
            /// </summary>
            NOT_PASSABLE = BLOCKED,
        }

        public interface IBlocker
        {
            /// <summary>
            /// Blockers add bits to the flags passed by ref, so several blockers on one field
            /// combine with OR.
            /// </summary>
            void GetOccupationFlags(Unit unit, Hex field, ref FieldOccupationFlags flags);
        }

        public interface INavNode
        {
            int CombinedCost { get; set; }
            int X { get; set; }
            int Y { get; set; }
            INavNode Previous { get; set; }
            Hex Field { get; }
            FieldOccupationFlags GetOccupation(Unit unit);
        }

        public class NavNode : INavNode
        {
            /// <summary>
            /// Neighbour nodes, filled by SetSize; margin cells are left out.
            /// </summary>
            public List<NavNode> Links = null;
            /// <summary>
            /// Created on the first RegisterBlocker for this cell; null means nothing blocks it.
            /// </summary>
            public List<IBlocker> Blocker = null;

            /// <summary>
            /// Reset to null by Clear together with the search state.
            /// </summary>
            public NavNode ListNext = null;

            public int X { get; set; }
            public int Y { get; set; }
            public INavNode Previous { get; set; }
            public int CombinedCost { get; set; }

            public int DefaultCost = MIN_COST;

            public NavNode(int x, int y)
            {
                X = x;
                Y = y;
            }

            public Hex Field { get { return new Hex(X, Y); } }

            public FieldOccupationFlags GetOccupation(Unit unit)
            {
                // Starts at NONE and lets each registered blocker add bits in turn, so the result
                // is the union of every blocker's flags for this unit.
                FieldOccupationFlags flags = FieldOccupationFlags.NONE;
                if (Blocker != null && Blocker.Count > 0)
                {
                    foreach (var blocker in Blocker)
                    {
                        blocker.GetOccupationFlags(unit, Field, ref flags);
                    }
                }
                return flags;
            }
        }

        /// <summary>
        /// A grid cell paired with a direction, so the same hex can be a different search state for
        /// each heading.
        /// </summary>
        public class DirectedNavNode : INavNode
        {
            public int DefaultCost = MIN_COST;

            public DirectedNavNode(int x, int y, SegmentDirection dir, NavNode innerNavNode)
            {
                X = x;
                Y = y;
                Dir = dir;
                InnerNavNode = innerNavNode;
            }

            public int X { get; set; }
            public int Y { get; set; }
            public SegmentDirection Dir { get; set; }
            public NavNode InnerNavNode { get; set; }
            public INavNode Previous { get; set; }
            public int CombinedCost { get; set; }

            /// <summary>
            /// Blockers are registered on the plain grid node, so every direction of a hex reports
            /// the same occupation.
            /// </summary>
            public FieldOccupationFlags GetOccupation(Unit unit)
            {
                return InnerNavNode.GetOccupation(unit);
            }

            public Hex Field { get { return new Hex(X, Y); } }

            /// <summary>
            /// Equality and hashing use X, Y and Dir only, so two instances for the same cell and
            /// heading count as one key in sets and dictionaries.
            /// </summary>
            public override int GetHashCode()
            {
                return Field.GetHashCode() ^ ((int)Dir);
            }

            public override bool Equals(object obj)
            {
                var node = obj as DirectedNavNode;
                if (node == null)
                    return false;

                return X == node.X && Y == node.Y && Dir == node.Dir;
            }

            internal string GetKey()
            {
                return X.ToString() + '|' + Y.ToString() + '|' + ((int)Dir).ToString();
            }
        }

        /// <summary>
        /// Inclusive bounds of the rectangle whose nodes may hold search state from an earlier run.
        /// </summary>
        private int _dirtyX1 = 0;
        private int _dirtyY1 = 0;
        private int _dirtyX2 = 0;
        private int _dirtyY2 = 0;



        public override void SetSize(int width, int height)
        {
            // Two passes are needed: every node must exist before neighbours are looked up and
            // linked.
            base.SetSize(width, height);

            for (int x = 0; x < Width; ++x)
            {
                for (int y = 0; y < Height; ++y)
                {
                    var node = new NavNode(x, y);
                    node.Links = null;
                    this[x, y] = node;
                }
            }
            for (int x = 0; x < Width; ++x)
            {
                for (int y = 0; y < Height; ++y)
                {
                    var node = this[x, y];
                    // Margin nodes still get outbound links, but no node links to a margin cell.
                    node.Links = new List<NavNode>(GetAdjacentData(x, y).Where(n => !IsMargin(n.X, n.Y)));
                }
            }

            // New nodes start at cost 0, not int.MaxValue, so the next Clear must reset the whole
            // grid.
            FlagEverythingUsed();
        }

        /// <summary>
        /// With Margin 1 and Width 10, columns 0 and 9 are margin.
        /// </summary>
        private bool IsMargin(int x, int y)
        {
            return x < Margin || y < Margin ||
                   x >= Width - Margin ||
                   y >= Height - Margin;
        }

        /// <summary>
        /// Resets cost to int.MaxValue, predecessor and list pointer inside the dirty rectangle
        /// only, then marks the rectangle empty.
        /// </summary>
        internal void Clear()
        {
            for (int x = _dirtyX1; x <= _dirtyX2; ++x)
            {
                for (int y = _dirtyY1; y <= _dirtyY2; ++y)
                {
                    var node = GetData(x, y);

                    node.CombinedCost = int.MaxValue;
                    node.Previous = null;
                    node.ListNext = null;
                }
            }

            ClearUsedFlags();
        }

        private void FlagUsed(int x, int y)
        {
            _dirtyX1 = Math.Min(_dirtyX1, x);
            _dirtyY1 = Math.Min(_dirtyY1, y);
            _dirtyX2 = Math.Max(_dirtyX2, x);
            _dirtyY2 = Math.Max(_dirtyY2, y);
        }

        /// <summary>
        /// Widens the dirty rectangle to the whole grid.
        /// </summary>
        private void FlagEverythingUsed()
        {
            _dirtyX1 = 0;
            _dirtyY1 = 0;
            _dirtyX2 = Width - 1;
            _dirtyY2 = Height - 1;
        }

        /// <summary>
        /// Leaves the rectangle empty: with Width 8, Clear's loop starts at x = 8 and stops at 0,
        /// so it does nothing.
        /// </summary>
        private void ClearUsedFlags()
        {
            _dirtyX1 = Width;
            _dirtyY1 = Height;
            _dirtyX2 = 0;
            _dirtyY2 = 0;
        }

        /// <summary>
        /// Adds the blocker once per cell; a repeat registration or a field with no node does
        /// nothing.
        /// </summary>
        public void RegisterBlocker(Hex field, IBlocker blocker)
        {
            var node = this[field];
            if (node != null)
            {
                if (node.Blocker == null)
                    node.Blocker = new List<IBlocker>();
                if(!node.Blocker.Contains(blocker))
                    node.Blocker.Add(blocker);
            }
        }

        public void DeregisterBlocker(Hex field, IBlocker blocker)
        {
            var node = this[field];
            if (node != null && node.Blocker != null)
            {
                if (node.Blocker.Contains(blocker))
                    node.Blocker.Remove(blocker);
            }
        }

        internal FieldOccupationFlags GetOccupation(Unit unit, Hex field)
        {
            var node = this[field];
            // A field with no node counts as blocked for every unit.
            if (node == null)
                return FieldOccupationFlags.BLOCKED;
            return node.GetOccupation(unit);
        }

        public List<Hex> Backtrack(int targetX, int targetY)
        {
            var firstNode = this[targetX, targetY];
            return Backtrack(firstNode);
        }

        /// <summary>
        /// Walks Previous from the target and inserts at the front, so the path runs from the first
        /// step to the target. The start has no predecessor and is left out, so an unreached target
        /// or the start itself gives an empty list.
        /// </summary>
        public List<Hex> Backtrack(INavNode node)
        {
            List<Hex> result = new List<Hex>();
            if (node == null || node.Previous == null)
                return result;

            while (node.Previous != null)
            {
                result.Insert(0, new Hex(node.X, node.Y));
                node = node.Previous;
            }
            return result;
        }

        /// <summary>
        /// Starts that have no node or appear twice are skipped; each start enters with cost 0.
        /// Entries created for a neighbour at int.MaxValue that never improve are filtered out of
        /// the returned list.
        /// </summary>
        public IEnumerable<DistanceFieldNode> CalculateDistanceField(List<Hex> starts, INavNodeCostProvider costSource, Predicate<Hex> filter)
        {
            // The field is kept apart from the nodes' own cost and predecessor, so a flood in
            // progress is left as it is.
            var result = new Dictionary<Hex, DistanceFieldNode>();
            var queue = new Queue<DistanceFieldNode>();
            foreach (Hex start in starts)
            {
                if (this[start] == null || result.ContainsKey(start))
                    continue;
                var startNode = new DistanceFieldNode { HexPosition = start, CostSoFar = 0 };
                result[start] = startNode;
                queue.Enqueue(startNode);
            }
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                Hex source = current.HexPosition;
                // At a start there is no earlier field, so the start stands in as the last field
                // for the Validate turn check.
                Hex last = current.Previous != null ? current.Previous.HexPosition : source;
                foreach (var link in this[source].Links)
                {
                    Hex field = link.Field;
                    if (filter != null && !filter(field))
                        continue;
                    var delta = costSource.GetNodeEntryCost(field, current.CostSoFar, source);
                    // A negative entry cost or a failed Validate drops this step only; the field
                    // can still be reached another way.
                    if (delta < 0 || !costSource.Validate(last, source, field))
                        continue;
                    DistanceFieldNode next;
                    if (!result.TryGetValue(field, out next))
                    {
                        next = new DistanceFieldNode { HexPosition = field, CostSoFar = int.MaxValue };
                        result[field] = next;
                    }
                    // The test is written as a subtraction, so the sum is only formed once it is
                    // known to improve the neighbour; an improved node is queued again so its
                    // neighbours are relaxed with the lower cost.
                    if (current.CostSoFar < next.CostSoFar - delta)
                    {
                        next.CostSoFar = current.CostSoFar + delta;
                        next.Previous = current;
                        queue.Enqueue(next);
                    }
                }
            }
            return result.Values.Where(node => node.CostSoFar != int.MaxValue).ToList();
        }

        /// <summary>
        /// The start must have a node. Results stay on the nodes until the next Clear, so Backtrack
        /// reads them afterwards.
        /// </summary>
        public void Flood(Hex start, INavNodeCostProvider costSource)
        {
            Clear();

            var root = this[start];
            root.CombinedCost = 0;
            var queue = new Queue<NavNode>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                root = queue.Dequeue();
                Hex source = new Hex(root.X, root.Y);
                foreach (var node in root.Links)
                {
                    Hex field = new Hex(node.X, node.Y);
                    // Entry costs are not negative here, so a neighbour already as cheap as this
                    // node cannot improve, and the cost provider is not asked.
                    if (root.CombinedCost >= node.CombinedCost) continue; // no improvement possible

                    var delta = costSource.GetNodeEntryCost(field, root.CombinedCost, source);
                    if (delta < 0)
                        continue; // disallowed link: omni-directional flood ignores edge cost regarding direction!

                    // The predecessor, or the source itself at the start, lets Validate judge the
                    // turn from the earlier field through the source to the neighbour.
                    Hex rootSource = root.Previous != null ? root.Previous.Field : source;
                    if (!costSource.Validate(rootSource, source, field))
                        continue;

                    if (root.CombinedCost < node.CombinedCost - delta)
                    {
                        node.CombinedCost = root.CombinedCost + delta;
                        node.Previous = root;
                        queue.Enqueue(node);
                    }
                }
            }

            // Every node may now hold a cost, so the next Clear resets the whole grid.
            FlagEverythingUsed();
        }

        /// <summary>
        /// Does not reset anything: the caller must set CombinedCost high and Previous to null on
        /// every reachable node first, or nodes already cheaper than the new path are never
        /// updated.
        /// </summary>
        public void InternalFlood<T>(T node, INavNodeCostProvider costSource, ILinkProvider<T> linkProvider) where T : INavNode
        {
            node.CombinedCost = 0;
            var queue = new Queue<T>();
            queue.Enqueue(node);
            while (queue.Count > 0)
            {
                node = queue.Dequeue();
                Hex source = new Hex(node.X, node.Y);
                var links = linkProvider.GetLinks(node);
                foreach (var n in links)
                {
                    var delta = costSource.GetNodeEntryCost(new Hex(n.X, n.Y), node.CombinedCost, source);
                    if (delta < 0)
                        continue; // disallowed link: omni-directional flood ignores edge cost regarding direction!

                    Hex nodeSource = node.Previous != null ? node.Previous.Field : source;
                    if (!costSource.Validate(nodeSource, source, new Hex(n.X, n.Y)))
                        continue;

                    if (node.CombinedCost < n.CombinedCost - delta)
                    {
                        n.CombinedCost = node.CombinedCost + delta;
                        n.Previous = node;
                        queue.Enqueue(n);
                    }
                }
            }
        }

        /// <summary>
        /// Visits columns first and then rows inside each column; the backing array is stored row
        /// by row at y * width + x. Results are produced lazily, so the predicate runs only as the
        /// sequence is enumerated.
        /// </summary>
        public virtual IEnumerable<Hex> Select(Predicate<INavNode> predicate)
        {
            NavNode item;
            INavNode nav;
            for(int x = 0; x < Width; ++x)
            {
                for (int y = 0; y < Height; ++y)
                {
                    item = _rawData[y * _width + x];
                    nav = item;
                    if (predicate(nav))
                        yield return new Hex(x, y);
                }
            }
        }
    }
}
