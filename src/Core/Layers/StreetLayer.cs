using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// The street id of each field: streets in the low byte (1-255), tracks in the bits above
    /// (256, 512, ...), so one field can hold a street and a track.
    /// </summary>
    public class StreetLayer : HexMap<int>
    {
        private Grounds.StreetDefinitions _streetDefs;

        public StreetLayer(Grounds.StreetDefinitions streetDefs)
        {
            _streetDefs = streetDefs;
        }

        /// <summary>
        /// One bit per direction (bit 0 North, clockwise) set where the neighbour has a street in
        /// the mask's bits; the index of the tile that joins the field to its neighbours.
        /// </summary>
        public int GetFlags(Hex field, int streetMask)
        {
            int flags = 0;
            for (int dir = 0; dir < 6; dir++)
            {
                if ((this[field.GetNeighbour((SegmentDirection)dir)] & streetMask) != 0)
                    flags |= 1 << dir;
            }
            return flags;
        }

        /// <summary>
        /// The movecost ids of the street and the track a field value holds, street first.
        /// </summary>
        public List<int> GetMovecostIds(int morph)
        {
            var ids = new List<int>();
            if ((morph & 0xff) > 0)
                ids.Add(GetStreetMovecostId(morph));
            int track = morph & ~0xff;
            if (track > 0 && _streetDefs.Contains(track))
                ids.Add(_streetDefs.GetEntry(track).MovecostID);
            return ids;
        }

        public List<Hex> GetStreetHexes(int streetId)
        {
            int mask = streetId > 0xff ? ~0xff : 0xff;
            var hexes = new List<Hex>();
            hexes.AddRange(Where(value => (value & mask) == streetId));
            return hexes;
        }

        /// <summary>
        /// The movecost id of the street (low byte) of a field value; 0 if it is not defined.
        /// </summary>
        public int GetStreetMovecostId(int street)
        {
            var def = _streetDefs.GetEntry(street & 0xff);
            return def != null ? def.MovecostID : 0;
        }
    }
}
