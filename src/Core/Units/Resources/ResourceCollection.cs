/*
 * Holds a unit's resource stocks keyed by type, with at most one Resource per type. Only
 * InitResource adds a type; every other call treats an unknown type as empty or refuses it.
 * ChangeAmount raises ResourceChanged only when a stock actually changes, so per-turn changes and
 * transfers both report through it. Clone gives each unit its own copies of the template's
 * collection.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Resources
{
    /// <summary>
    /// A unit's stocks by resource type.
    /// </summary>
    public class ResourceCollection
    {
        private readonly Dictionary<string, Resource> _resources = new Dictionary<string, Resource>();

        public event EventHandler<ResourceEventArgs> ResourceChanged;

        /// <summary>
        /// Returns the change actually made after clamping to 0 and the cap; an unknown type
        /// changes nothing.
        /// </summary>
        public int ChangeAmount(string type, int amount)
        {
            Resource resource;
            if (!_resources.TryGetValue(type, out resource)) return 0;
            int delta = resource.Add(amount);
            if (delta != 0 && ResourceChanged != null)
                ResourceChanged(this, new ResourceEventArgs() { Type = type, Value = resource.Amount, DeltaValue = delta });
            return delta;
        }

        public int GetValue(string type)
        {
            Resource resource;
            return _resources.TryGetValue(type, out resource) ? resource.Amount : 0;
        }

        public bool Has(string type, int amount)
        {
            Resource resource;
            return _resources.TryGetValue(type, out resource) && resource.Amount >= amount;
        }

        public bool Has(string type)
        {
            return _resources.ContainsKey(type);
        }

        public void InitResource(Resource resource)
        {
            // Replaces any stock already held for the same type.
            _resources[resource.Type] = resource;
        }

        internal Resource GetResource(string type)
        {
            Resource resource;
            return _resources.TryGetValue(type, out resource) ? resource : null;
        }

        /// <summary>
        /// Adds each resource's change per turn.
        /// </summary>
        internal void ApplyTurnChanges()
        {
            // The values are copied first so the loop survives a ResourceChanged handler that
            // changes the collection.
            foreach (Resource resource in new List<Resource>(_resources.Values))
                if (resource.Change != 0) ChangeAmount(resource.Type, resource.Change);
        }

        internal ResourceCollection Clone()
        {
            ResourceCollection clone = new ResourceCollection();
            // New Resource objects are built here, so the template's amounts and the unit's
            // amounts change independently. The clone starts with no event handlers.
            foreach (Resource resource in _resources.Values)
                clone.InitResource(new Resource(resource.Type, resource.Amount, resource.Cap, resource.Change, resource.NotifyOutOfAmmo));
            return clone;
        }
    }
}
