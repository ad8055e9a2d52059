using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    /// <summary>
    /// Holds a unit's modules and passes orders to them.
    /// </summary>
    public interface IModuleContainer : IEnumerable<Module>
    {
        Unit Unit { get; }

        void Init();

        void Deinit();

        /// <summary>
        /// Passes an order to all modules.
        /// </summary>
        /// <param name="o">The order to be processed</param>
        /// <returns><c>true</c> if processed by at least one module, <c>false</c> otherwise</returns>
        bool ExecuteOrder(Order o);

        /// <summary>
        /// Add and Remove change which modules receive orders and callbacks.
        /// </summary>
        void Add(Module module);

        void Update(float dtime);

        /// <summary>
        /// Registers a function that will be called whenever a specific type of command is forwarded to a module container.
        /// </summary>
        /// <typeparam name="T">The complete class type of the command.</typeparam>
        /// <param name="callback">The callback to be invoked if a matching command occurs, provided as a generic <see cref="Module.ExecuteOrderCallback{T}"/></param>
        void RegisterCallback<T>(Module.ExecuteOrderCallback<T> callback) where T : Order;

        /// <summary>
        /// Removes a function that will be called whenever a specific type of command is forwarded to a module container.
        /// </summary>
        /// <typeparam name="T">The complete class type of the command.</typeparam>
        /// <param name="callback">The callback to be invoked if a matching command occurs, provided as a generic <see cref="Module.ExecuteOrderCallback{T}"/></param>
        void DeregisterCallback<T>(Module.ExecuteOrderCallback<T> callback) where T : Order;

        void Remove(Module module);

        /// <summary>
        /// Returns every module usable as T; T may be an interface.
        /// </summary>
        IEnumerable<T> Find<T>() where T : class;

        /// <summary>
        /// Returns a single module usable as T, such as the InteractModule the AI looks up.
        /// </summary>
        T FindFirst<T>() where T : class;
    }
}
