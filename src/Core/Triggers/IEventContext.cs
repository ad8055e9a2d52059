using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Triggers
{
    /// <summary>
    /// Typed lookup of an event's values. The named overload picks one among several values of the
    /// same type.
    /// </summary>
    public interface IEventContext
    {
        /// <summary>Returns the first value of type <b>T</b>.</summary>
        T GetValue<T>();

        /// <summary>
        /// Returns all values of type <b>T</b>.
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <returns><c>IEnumerable</c> of value</returns>
        IEnumerable<T> GetValues<T>();

        /// <summary>
        /// Returns the first value of type <b>T</b> with name <b>name</b>.
        /// </summary>
        /// <typeparam name="T">The value type</typeparam>
        /// <param name="name">Name of the value</param>
        /// <returns>The value itself</returns>
        T GetValue<T>(string name);
    }
}
