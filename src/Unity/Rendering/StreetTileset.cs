/*
 * Maps a six-bit street connection mask to the atlas tile and rotation that draw it. The
 * constructor lists one pattern per rotation class and CalcUVs fills in all six rotations,
 * covering all 63 nonzero masks; index 0 keeps the default tile.
 */
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Rendering
{
    public class StreetTileset
    {
        /// <summary>
        /// Indexed by the six-bit mask, so entries run from 0 to 63.
        /// </summary>
        private StreetTile[] _streetTiles = new StreetTile[64];

        public struct StreetTile
        {
            public Vector2 Uv;
            public int Rotation;

            public StreetTile(Vector2 uv, int rotation)
            {
                Rotation = rotation;
                Uv = uv;
            }
        }

        public StreetTileset()
        {
            //BR
            CalcUVs(0b000001, 0, 0);
            CalcUVs(0b000011, 1, 0);
            CalcUVs(0b000101, 2, 0);
            CalcUVs(0b001001, 3, 0);

            CalcUVs(0b000111, 0, 1);
            CalcUVs(0b001011, 1, 1);
            CalcUVs(0b001101, 2, 1);
            CalcUVs(0b001111, 3, 1);

            CalcUVs(0b010101, 0, 2);
            CalcUVs(0b011011, 1, 2);
            CalcUVs(0b011101, 2, 2);
            CalcUVs(0b011111, 3, 2);

            CalcUVs(0b111111, 0, 3);
        }

        private void CalcUVs(int streetFlags, float x, float y)
        {

            // Centre of a 256-pixel cell in a 1024-pixel atlas, with V flipped; cell (1,0) gives
            // (0.375, 0.875).
            var uvs = new Vector2((x * 256f + 128f) / 1024, 1 - (y * 256f + 128f) / 1024);

            for (int i = 0; i < 6; ++i)
            {
                // Rotations run 0, 5, 4, 3, 2, 1 as the mask is shifted; symmetric masks such as
                // 0b010101 are written more than once and the last write wins.
                _streetTiles[streetFlags] = new StreetTile(uvs, (6-i) % 6);
                // Rotates the six bits right by one, with bit 0 wrapping to bit 5: 0b000011
                // becomes 0b100001.
                streetFlags = ((streetFlags & 0b111110) >> 1) | ((streetFlags & 0b000001) << 5);
            }
        }

        public StreetTile GetStreetTile(int streetId, StreetLayer streets, Hex field)
        {
            int streetMask;
            // Ids above 255 read the upper byte of the street flags, others the lower byte; the
            // result indexes the tile table directly.
            if (streetId > 255)
                streetMask = 255 << 8;
            else
                streetMask = 255;

            return _streetTiles[streets.GetFlags(field, streetMask)];
        }
    }
}
