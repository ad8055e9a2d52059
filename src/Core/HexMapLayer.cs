using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// A hex layer of ground ids that hands out its fields as HexField (position and ground id).
    /// </summary>
    public class HexMapLayer : HexMap<int>
    {
        public HexField GetField(int x, int y)
        {
            HexField field = new HexField(x, y);
            field.Type = GetData(x, y);
            return field;
        }

        /// <summary>
        /// Gets the neighbour in the given direction; false (and null) if it lies off the map.
        /// </summary>
        public bool GetNeighbour(Hex field, SegmentDirection dir, out HexField neighbour)
        {
            Hex hex = field.GetNeighbour(dir);
            if (hex.X < 0 || hex.Y < 0 || hex.X >= Width || hex.Y >= Height)
            {
                // Off the map: no ground (type 0), as the terrain's corner heights expect.
                neighbour = new HexField(hex.X, hex.Y);
                return false;
            }
            neighbour = GetField(hex.X, hex.Y);
            return true;
        }

        public IEnumerable<HexField> GetFieldsOfType(int mapID)
        {
            foreach (Hex hex in Where(type => type == mapID))
            {
                yield return GetField(hex.X, hex.Y);
            }
        }

        public IEnumerable<HexField> GetFieldsOfType(int mapID, Pixelpracht.Geometry2D.Rectangle2D region)
        {
            foreach (Hex hex in SelectIn(region, type => type == mapID))
            {
                yield return GetField(hex.X, hex.Y);
            }
        }
    }
}
