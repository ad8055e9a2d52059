/*
 * Holds one unit's modules in the order they were added and routes orders to them. Modules
 * register typed callbacks during their Init. Each callback is stored with a wrapper that casts
 * the order back, keyed by the exact runtime type of the order, so an order of a derived type
 * reaches no callback registered for its base type. Find and FindFirst search the modules by
 * interface or class in add order, so FindFirst returns the earliest match.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    /// <summary>
    /// The modules of one unit; orders go to the callbacks registered for their exact type.
    /// </summary>
    public class ModuleContainer : IModuleContainer
    {
        private readonly Unit _unit;
        private readonly List<Module> _modules = new List<Module>();
        /// <summary>
        /// For each order type, this keeps pairs of the caller's own delegate, which
        /// DeregisterCallback compares against, and a wrapper that takes the base Order.
        /// </summary>
        private readonly Dictionary<Type, List<KeyValuePair<Delegate, Func<Order, bool>>>> _callbacks = new Dictionary<Type, List<KeyValuePair<Delegate, Func<Order, bool>>>>();

        public ModuleContainer(Unit unit)
        {
            _unit = unit;
        }

        public Unit Unit
        {
            get { return _unit; }
        }

        public void Init()
        {
            // A copy is iterated so that a module's Init may add or remove modules without
            // breaking the enumeration.
            foreach (Module module in _modules.ToArray())
                module.Init(this);
        }

        public void Deinit()
        {
            foreach (Module module in _modules.ToArray())
                module.Deinit();
        }

        public bool ExecuteOrder(Order o)
        {
            List<KeyValuePair<Delegate, Func<Order, bool>>> callbacks;
            if (!_callbacks.TryGetValue(o.GetType(), out callbacks))
                return false;

            bool result = false;
            // Every callback runs, even after one has returned true, and the result is true if any
            // of them did. Iterating a copy lets a callback deregister itself during the loop.
            foreach (var callback in callbacks.ToArray())
            {
                if (callback.Value(o))
                    result = true;
            }
            return result;
        }

        public void Add(Module module)
        {
            _modules.Add(module);
        }

        public void Update(float dtime)
        {
        }

        public void RegisterCallback<T>(Module.ExecuteOrderCallback<T> callback) where T : Order
        {
            List<KeyValuePair<Delegate, Func<Order, bool>>> callbacks;
            if (!_callbacks.TryGetValue(typeof(T), out callbacks))
            {
                callbacks = new List<KeyValuePair<Delegate, Func<Order, bool>>>();
                _callbacks[typeof(T)] = callbacks;
            }
            // Registering the same delegate twice adds two entries, and it then runs twice per
            // order.
            callbacks.Add(new KeyValuePair<Delegate, Func<Order, bool>>(callback, o => callback((T)o)));
        }

        public void DeregisterCallback<T>(Module.ExecuteOrderCallback<T> callback) where T : Order
        {
            List<KeyValuePair<Delegate, Func<Order, bool>>> callbacks;
            if (_callbacks.TryGetValue(typeof(T), out callbacks))
                callbacks.RemoveAll(each => Equals(each.Key, callback));
        }

        public void Remove(Module module)
        {
            if (_modules.Remove(module))
                module.Deinit();
        }

        public IEnumerable<T> Find<T>() where T : class
        {
            return _modules.OfType<T>().ToArray();
        }

        public T FindFirst<T>() where T : class
        {
            return _modules.OfType<T>().FirstOrDefault();
        }

        public IEnumerator<Module> GetEnumerator()
        {
            return _modules.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
