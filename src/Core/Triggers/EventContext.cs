using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Triggers
{
    public class EventContext : IEventContext
    {
        public EventContext() { }

        public EventContext(string v, GalsaNia.BW.Game.Core.Units.Unit unit) { }

        public EventContext(string key1, object value1, string key2, object value2) { }

        public T GetValue<T>() { throw new NotImplementedException(); }

        public T GetValue<T>(string name) { throw new NotImplementedException(); }

        public IEnumerable<T> GetValues<T>() { throw new NotImplementedException(); }
    }
}
