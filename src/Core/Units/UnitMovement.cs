using System.Linq;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.Units
{
    /// <summary>
    /// A unit's path rules for the nav layer: occupied fields, fields the unit may not enter and
    /// fields past its movement points are not entered.
    /// </summary>
    public class UnitMovement : Layers.INavNodeCostProvider
    {
        private readonly Unit _unit;
        private readonly NavLayer _navigation;
        private readonly HexFieldMap _grounds;
        private readonly StreetLayer _streets;
        private readonly MapObjectLayer _mapObjects;

        public UnitMovement(Unit unit, Layers.NavLayer navigation, HexFieldMap grounds, Layers.VisibilityLayer visibility, Layers.StreetLayer streets, Layers.UnitLayer units, Layers.MapObjectLayer mapObjectLayer)
        {
            _unit = unit;
            _navigation = navigation;
            _grounds = grounds;
            _streets = streets;
            _mapObjects = mapObjectLayer;
        }

        public int MovePoints { get; set; }

        private IMoveCostProvider Costs
        {
            get { return _unit.Modules.FindFirst<MovementModule>().MoveCostProvider; }
        }

        /// <summary>
        /// The cost of entering the field, -1 if the unit may not: a map object's move cost wins,
        /// then the cheapest street or track the unit may use, then the ground.
        /// </summary>
        private int GetCost(Hex hex)
        {
            int mapObjectCostId = _mapObjects.GetMovecostId(hex);
            if (mapObjectCostId > 0)
                return Costs.MayEnter(mapObjectCostId) ? Costs.GetCost(mapObjectCostId) : -1;

            int street = _streets[hex];
            if (street > 0)
            {
                int[] streetCosts = _streets.GetMovecostIds(street).Where(Costs.MayEnter).Select(Costs.GetCost).ToArray();
                if (streetCosts.Length > 0) return streetCosts.Min();
            }

            int groundCostId = _grounds.GetGroundDefinitionOfField(hex).MovecostID;
            return Costs.MayEnter(groundCostId) ? Costs.GetCost(groundCostId) : -1;
        }

        public bool IsLegalHex(Hex hex)
        {
            return _navigation[hex] != null && GetCost(hex) > 0;
        }

        public bool IsStreet(Hex field)
        {
            return (_streets[field] & 0xFF) > 0;
        }

        public bool IsWater(Hex field)
        {
            return HexField.WATER_TYPE_IDS.Contains(_grounds.GetField(field.X, field.Y).Type);
        }

        /// <summary>
        /// The end of a move must be free but for the occupations in the filter, and enterable.
        /// </summary>
        public Modules.ValidHexResult IsValidEndPoint(Layers.NavLayer.INavNode node, Layers.NavLayer.FieldOccupationFlags filter)
        {
            if ((node.GetOccupation(_unit) & ~filter) != NavLayer.FieldOccupationFlags.NONE)
                return new ValidHexResult(false, InvalidHexReason.Occupied);
            if (!IsLegalHex(node.Field))
                return new ValidHexResult(false, InvalidHexReason.MayNotEnter);
            return new ValidHexResult(true, InvalidHexReason.None);
        }

        public bool Validate(Hex last, Hex current, Hex next)
        {
            return true;
        }

        public int GetNodeEntryCost(Hex nextHex, int combinedCost, Hex fromHex)
        {
            // Street to street is always connected; otherwise the grounds must allow the transit.
            if (!(IsStreet(fromHex) && IsStreet(nextHex)) &&
                Costs.GetTransitCost(_grounds.GetData(fromHex.X, fromHex.Y), _grounds.GetData(nextHex.X, nextHex.Y)) < 0)
                return -1;

            int cost = GetCost(nextHex);
            if (cost <= 0)
                return -1;

            if ((_navigation.GetOccupation(_unit, nextHex) & NavLayer.FieldOccupationFlags.BLOCKED) != NavLayer.FieldOccupationFlags.NONE)
                return -1;

            if (combinedCost + cost > MovePoints)
                return -1;
            return cost;
        }
    }
}
