/*
 * Keeps a list of map objects for each hex, flags the hex dirty on every add or remove, and
 * reports a move-cost id taken from the objects on a hex.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.MapObjects;

namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// Map layer storing multiple map objects per hex.
    /// </summary>
    public class MapObjectLayer : HexMap<List<MapObject>>
    {
        /// <summary>
        /// The base resize runs first, then every cell gets its own empty list, so the other
        /// methods can index any in-range hex without a null check.
        /// </summary>
        public override void SetSize(int width, int height)
        {
            base.SetSize(width, height);

            for (int x = 0; x < width; x++)
                for (int y = 0; y < height; y++)
                    this[x, y] = new List<MapObject>();
        }

        internal void Add(MapObject mapObject, Hex field)
        {
            this[field].Add(mapObject);
            FlagDirty(field.X, field.Y);
        }

        internal void Remove(MapObject mapObject, Hex field)
        {
            this[field].Remove(mapObject);
            FlagDirty(field.X, field.Y);
        }

        internal int GetMovecostId(Hex field)
        {
            foreach (var obj in this[field])
            {
                // The first object in list order with a positive id wins; an empty hex or one
                // without such an object yields -1.
                if (obj.Template.MovecostID > 0) return obj.Template.MovecostID;
            }
            return -1;
        }
    }
}
