/*
 * Keeps one ValueZone per armor class name, created on first use by ThreatAgainst. IncreaseThreat
 * adds threat onto fields of that zone. SampleThreat reads one hex and returns 0 for unknown
 * classes without creating a zone. Clear drops every zone.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.AI.Intel
{
    /// <summary>
    /// The damage that the visible enemies can deal this turn without moving, one zone per armor
    /// class.
    /// </summary>
    public class ImmediateThreatIntel
    {
        private readonly Dictionary<string, ValueZone> _zones = new Dictionary<string, ValueZone>();

        public void Clear()
        {
            _zones.Clear();
        }

        /// <summary>
        /// Threat from several enemies on one field adds up; for example, 3 and then 5 gives 8.
        /// </summary>
        public void IncreaseThreat(string armorClass, IEnumerable<Hex> fields, float threat)
        {
            ThreatAgainst(armorClass).Increase(fields, threat);
        }

        public float SampleThreat(Hex hex, string armorClass)
        {
            ValueZone zone;
            return _zones.TryGetValue(armorClass, out zone) ? zone.Sample(hex) : 0f;
        }

        public ValueZone ThreatAgainst(string ac)
        {
            ValueZone zone;
            if (!_zones.TryGetValue(ac, out zone))
            {
                zone = new ValueZone();
                _zones[ac] = zone;
            }
            return zone;
        }
    }
}
