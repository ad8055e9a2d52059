using System;

namespace GalsaNia.BW.Game.Core.AI.Intel
{
    public class ImmediateThreatIntel
    {
        public void Clear() { throw new NotImplementedException(); }

        public void IncreaseThreat(string armorClass, object value, object max) { throw new NotImplementedException(); }

        public float SampleThreat(Hex hex, string armorClass) { throw new NotImplementedException(); }

        public ValueZone ThreatAgainst(string ac) { throw new NotImplementedException(); }
    }
}
