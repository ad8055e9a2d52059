using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Properties
{
    /// <summary>
    /// Named number values of a unit.
    /// </summary>
    public class PropertySet
    {
        private readonly Dictionary<string, float> _values = new Dictionary<string, float>();

        /// <summary>
        /// The value of the property, or 0 if it is not set.
        /// </summary>
        public float Get(string propertyName)
        {
            float value;
            return _values.TryGetValue(propertyName, out value) ? value : 0f;
        }

        public bool Has(string propKey)
        {
            return _values.ContainsKey(propKey);
        }

        public void Set(string propertyName, float value)
        {
            _values[propertyName] = value;
        }

        internal void Clear()
        {
            _values.Clear();
        }
    }
}
