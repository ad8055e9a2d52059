using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// Values for some of the map's fields; values added to the same field add up.
    /// </summary>
    public class FieldValueLayer
    {
        private readonly Dictionary<Hex, float> _values = new Dictionary<Hex, float>();

        public bool Empty
        {
            get { return _values.Count == 0; }
        }

        public void Add(Hex field, float value)
        {
            float current;
            _values.TryGetValue(field, out current);
            _values[field] = current + value;
        }

        public void Clear()
        {
            _values.Clear();
        }

        /// <summary>
        /// The value of the field, or the given default for a field without one.
        /// </summary>
        public float GetValue(Hex hex, float defaultValue)
        {
            float value;
            return _values.TryGetValue(hex, out value) ? value : defaultValue;
        }
    }
}
