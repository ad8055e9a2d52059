/*
 * Keeps registry entries in a dictionary keyed by each entry's UniqueID, so callers can register
 * an entry, look it up by id and type, and remove it again.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class ObjectRegistry : IRegistry
    {
        #region IRegistry Members
        private readonly Dictionary<string, IRegistryEntry> _entries=new Dictionary<string, IRegistryEntry>();
        public void Register(IRegistryEntry executer)
        {
            string id = executer.UniqueID;
            // Registering a second entry with an id already present is ignored, so the first entry
            // stays.
            if (!_entries.ContainsKey(id))
                _entries[id] = executer;
        }

        public void DeregisterExecuter(IRegistryEntry executer)
        {
            string id = executer.UniqueID;
            if (_entries.ContainsKey(id))
                _entries.Remove(id);
        }

        public T Find<T>(string id) where T : class
        {
            // Returns null both for an unknown id and for an entry that is not a T.
            if (_entries.ContainsKey(id))
                return _entries[id] as T;
            else
                return null;
        }
        #endregion
    }
}
