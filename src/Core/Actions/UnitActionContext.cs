/*
 * Exposes one unit as a trigger event context, so every typed lookup under the name "unit" yields
 * that unit and any other request yields the type's default.
 */
namespace GalsaNia.BW.Game.Core.Actions
{
    internal class UnitActionContext : Core.Triggers.IEventContext
    {
        private readonly Core.Units.Unit _unit;

        public UnitActionContext(Core.Units.Unit unit)
        {
            _unit = unit;
        }

        public T GetValue<T>()
        {
            return GetValue<T>("unit");
        }

        public System.Collections.Generic.IEnumerable<T> GetValues<T>()
        {
            return new[] { GetValue<T>("unit") };
        }

        public T GetValue<T>(string name)
        {
            // The unit is returned only when T is Unit or a base or interface of it (object
            // works); a derived or unrelated T gets default.
            if (name == "unit" && typeof(T).IsAssignableFrom(typeof(Core.Units.Unit)))
                return (T)(object)_unit;
            else
                return default(T);
        }
    }
}
