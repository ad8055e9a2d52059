/*
 * Event context that hands a fixed unit and map object to trigger actions, chosen by the requested
 * type and optionally by name.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.MapObjects;

namespace GalsaNia.BW.Game.Core.Actions
{
    /// <summary>
    /// An event context that can handle mapobject events. 
    /// The mapobject guy can provide a unit
    /// </summary>
    public class MapObjectActionContext : IEventContext
    {
        private readonly Unit _unit;
        private readonly MapObject _mapObject;
        
        public MapObjectActionContext(MapObject mapObject, Unit unit)
        {
            _mapObject = mapObject;
            _unit = unit;
        }

        public T GetValue<T>()
        {
            // The Unit check runs first, so a type both can be assigned to yields the unit:
            // GetValue<object>() returns _unit, never _mapObject.
            if (typeof(T).IsAssignableFrom(typeof(Unit)))
                return (T)(object)_unit;
            else if (typeof(T).IsAssignableFrom(typeof(MapObject)))
                return (T)(object)_mapObject;
            return default(T);
        }

        public IEnumerable<T> GetValues<T>()
        {
            if (typeof(T).IsAssignableFrom(typeof(Unit)))
                return new T[] { (T)(object)_unit };
            else if (typeof(T).IsAssignableFrom(typeof(MapObject)))
                return new T[] { (T)(object)_mapObject };
            // An unmatched type gives an empty sequence rather than null.
            return new T[0];
        }


        public T GetValue<T>(string name)
        {
            // Names are compared exactly, so "Unit" or a mismatched type falls through to
            // default(T).
            if (name == "unit" && typeof(T).IsAssignableFrom(typeof(Unit)))
                return (T)(object)_unit;
            else if (name == "mapobject" && typeof(T).IsAssignableFrom(typeof(MapObject)))
                return (T)(object)_mapObject;
            return default(T);            
        }
    }
}
