/*
 * Prices hex-to-hex steps for path finding of a whole squad, measuring each entry in percent of
 * one full move for the member to whom it is costliest. A step is blocked when any moving member
 * cannot cross the ground transition or cannot enter the target terrain. Per-terrain results are
 * cached by move cost id until ClearCache is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.AI.Intel
{
    public class SquadMoveCostProvider : INavNodeCostProvider
    {
        Squad _squad;
        Map _map;
        /// <summary>
        /// Maps a move cost id to the squad's highest cost per movement point; only non-negative
        /// results are stored.
        /// </summary>
        Dictionary<int, float> _mcLookup = new Dictionary<int, float>();
        public SquadMoveCostProvider(Squad squad, Map map)
        {
            _squad = squad;
            _map = map;
        }

        public void ClearCache()
        {
            _mcLookup.Clear();
        }

        /// <summary>
        /// Entry costs are in percent of one full move.
        /// </summary>
        public int CostOfMoving
        {
            get { return 100; }
        }

        /// <summary>
        /// Every step and end point is accepted here; blocking comes only from a negative entry
        /// cost.
        /// </summary>
        public bool Validate(Hex lastHex, Hex fromHex, Hex nextHex)
        {
            return true;
        }

        public bool IsValidEndPoint(Hex pos)
        {
            return true;
        }

        /// <summary>
        /// Example: member A pays 2 of its 4 points (0.5) and member B pays 3 of 10 (0.3), so 0.5
        /// is returned and becomes entry cost 50. Members without a movement module or without
        /// points are skipped; if none remain, the result is 0.
        /// </summary>
        public float GetNormalizedMaxMoveCost(int moveCostId)
        {
            float normalizedMaxMovecost;
            if (_mcLookup.TryGetValue(moveCostId, out normalizedMaxMovecost))
                return normalizedMaxMovecost;

            normalizedMaxMovecost = 0f;
            foreach (var unit in _squad.Members.Select(ua => ua.Unit))
            {
                var mm = unit.Modules.FindFirst<MovementModule>();
                if (mm == null || mm.MovementPoints <= 0 ) continue;
                int movecost = mm.MoveCostProvider.GetCost(moveCostId);
                // One member unable to enter makes the terrain impassable for the whole squad;
                // returning here also skips caching.
                if (movecost < 0) return -1f;
                int mp = mm.MovementPoints;
                float normalized = (float)movecost / (float)mp;
                normalizedMaxMovecost = Math.Max(normalized, normalizedMaxMovecost);
            }
            _mcLookup[moveCostId] = normalizedMaxMovecost;
            return normalizedMaxMovecost;
        }

        bool IsTransitionPossible(Hex fromHex, Hex nextHex)
        {
            // A street on both hexes makes the step passable without checking ground transitions.
            if (_map.Streets.GetData(fromHex.X, fromHex.Y) > 0 && _map.Streets.GetData(nextHex.X, nextHex.Y) > 0) return true;
            int fromGround = _map.Grounds.GetData(fromHex.X, fromHex.Y);
            int nextGround = _map.Grounds.GetData(nextHex.X, nextHex.Y);
            foreach (var unit in _squad.Members.Select(ua => ua.Unit))
            {
                var mm = unit.Modules.FindFirst<MovementModule>();
                if (mm == null || mm.MovementPoints <= 0) continue;
                int movecost = mm.MoveCostProvider.GetTransitCost(fromGround, nextGround);
                if (movecost < 0) return false;
            }
            return true;
        }

        public int GetNodeEntryCost(Hex nextHex, int combinedCost, Hex fromHex)
        {
            // check for obstacles
            if (!IsTransitionPossible(fromHex, nextHex))
                return -1;

            int movementType;
            int street = _map.Streets.GetData(nextHex.X, nextHex.Y);
            // Only the low byte of the street value decides whether a street is present; the whole
            // value is then used to look up its move cost id.
            if ((street & 0xFF) > 0)
                movementType = _map.Streets.GetStreetMovecostId(street);
            else
                movementType = _map.Grounds.GetGroundDefinitionOfField(nextHex).MovecostID;

            float normalizedMaxMovecost = GetNormalizedMaxMoveCost(movementType);
            // The cast truncates, so a normalized cost of 1/3 becomes 33.
            return normalizedMaxMovecost < 0f ? -1 : (int)(100f * normalizedMaxMovecost);
        }
    }
}
