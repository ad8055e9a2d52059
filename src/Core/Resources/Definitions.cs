using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Resources
{
    public class Definitions<TKey, TValue>
    {
        public TValue GetEntry(TKey key) { throw new NotImplementedException(); }
        public bool Contains(TKey key) { throw new NotImplementedException(); }
        public void Add(TKey key, TValue value) { throw new NotImplementedException(); }
        public IEnumerable<TKey> Keys { get; set; }
        public IEnumerable<TValue> Values { get; set; }
        protected void AddDefinition(TKey key, TValue value) { throw new NotImplementedException(); }
    }
}
