using System;

namespace GalsaNia.BW.Game.Core.Units
{
    public class UnitMovement : Layers.INavNodeCostProvider
    {
        public UnitMovement(Unit unit, Layers.NavLayer navigation, HexFieldMap grounds, Layers.VisibilityLayer visibility, Layers.StreetLayer streets, Layers.UnitLayer units, Layers.MapObjectLayer mapObjectLayer) { throw new NotImplementedException(); }

        public int MovePoints { get; set; }

        public bool IsLegalHex(Hex hex) { throw new NotImplementedException(); }

        public bool IsStreet(Hex field) { throw new NotImplementedException(); }

        public Modules.ValidHexResult IsValidEndPoint(Layers.NavLayer.INavNode node, Layers.NavLayer.FieldOccupationFlags filter) { throw new NotImplementedException(); }

        public bool Validate(Hex last, Hex current, Hex next) { throw new NotImplementedException(); }

        public int GetNodeEntryCost(Hex nextHex, int combinedCost, Hex fromHex) { throw new NotImplementedException(); }

        public bool IsWater(Hex field) { throw new NotImplementedException(); }
    }
}
