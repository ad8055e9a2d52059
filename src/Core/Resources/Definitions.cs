using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Resources
{
    /// <summary>
    /// Definitions looked up by key; adding a second definition under the same key throws.
    /// </summary>
    public class Definitions<TKey, TValue>
    {
        private readonly Dictionary<TKey, TValue> _entries = new Dictionary<TKey, TValue>();

        /// <summary>
        /// The definition stored under the key, or the default value if there is none.
        /// </summary>
        public TValue GetEntry(TKey key)
        {
            TValue value;
            return _entries.TryGetValue(key, out value) ? value : default(TValue);
        }

        public bool Contains(TKey key)
        {
            return _entries.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            AddDefinition(key, value);
        }

        public IEnumerable<TKey> Keys
        {
            get { return _entries.Keys; }
        }

        public IEnumerable<TValue> Values
        {
            get { return _entries.Values; }
        }

        protected void AddDefinition(TKey key, TValue value)
        {
            _entries.Add(key, value);
        }
    }
}
