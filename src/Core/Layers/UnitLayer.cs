using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Layers
{
    public class UnitLayer : HexMap<Units.Unit>
    {
        public UnitLayer(TriggerLayer trigger) { throw new NotImplementedException(); }

        public void AddMultiple(Units.Unit unit, IEnumerable<Hex> blockedHexes) { throw new NotImplementedException(); }

        public void RemoveMultiple(Units.Unit unit, IEnumerable<Hex> blockedHexes) { throw new NotImplementedException(); }
    }
}
