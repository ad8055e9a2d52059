using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class StreetLayer : HexMap<int>
    {
        public StreetLayer(Grounds.StreetDefinitions streetDefs) { throw new NotImplementedException(); }

        public int GetFlags(Hex field, int streetMask) { throw new NotImplementedException(); }

        public List<int> GetMovecostIds(int morph) { throw new NotImplementedException(); }

        public List<Hex> GetStreetHexes(int streetId) { throw new NotImplementedException(); }

        public int GetStreetMovecostId(int street) { throw new NotImplementedException(); }
    }
}
