using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.AI.Intel
{
    /// <summary>
    /// Values laid over a set of fields; values laid on the same field add up, a field outside
    /// the zone has 0.
    /// </summary>
    public class ValueZone
    {
        private readonly Dictionary<Hex, float> _values = new Dictionary<Hex, float>();

        public void Increase(IEnumerable<Hex> fields, float value)
        {
            foreach (var field in fields)
                _values[field] = Sample(field) + value;
        }

        public float Sample(Hex hex)
        {
            float value;
            return _values.TryGetValue(hex, out value) ? value : 0f;
        }
    }
}
