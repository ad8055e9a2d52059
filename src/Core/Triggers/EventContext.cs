using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Triggers
{
    /// <summary>
    /// The named values a trigger event passes to its conditions and actions.
    /// </summary>
    public class EventContext : IEventContext
    {
        private readonly List<KeyValuePair<string, object>> _values = new List<KeyValuePair<string, object>>();

        public EventContext()
        {
        }

        public EventContext(string key, GalsaNia.BW.Game.Core.Units.Unit unit)
        {
            _values.Add(new KeyValuePair<string, object>(key, unit));
        }

        public EventContext(string key1, object value1, string key2, object value2)
        {
            _values.Add(new KeyValuePair<string, object>(key1, value1));
            _values.Add(new KeyValuePair<string, object>(key2, value2));
        }

        /// <summary>
        /// The first value of the given type, or the default if there is none.
        /// </summary>
        public T GetValue<T>()
        {
            return GetValues<T>().FirstOrDefault();
        }

        /// <summary>
        /// The value stored under the name if it has the given type, otherwise the default.
        /// </summary>
        public T GetValue<T>(string name)
        {
            foreach (var pair in _values)
            {
                if (pair.Key == name && pair.Value is T)
                    return (T)pair.Value;
            }
            return default(T);
        }

        public IEnumerable<T> GetValues<T>()
        {
            return _values.Where(pair => pair.Value is T).Select(pair => (T)pair.Value).ToList();
        }
    }
}
