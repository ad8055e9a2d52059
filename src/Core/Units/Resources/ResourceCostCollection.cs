/*
 * Holds a bill of resource costs and checks or deducts it against a ResourceCollection. CanPay
 * asks the collection's Has for each type and amount. Pay runs the same check first and deducts
 * nothing unless every entry passes, then subtracts each entry. AddCost builds the bill, and Clone
 * copies it into an independent collection.
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Resources {
    /// <summary>
    /// Costs are keyed by resource type name. costs starts empty, so CanPay, Pay and Clone
    /// also work when no cost was added.
    /// </summary>
    public class ResourceCostCollection {

        Dictionary<String, int> costs = new Dictionary<String, int>();

        public bool CanPay(ResourceCollection resource) {
            foreach (String type in costs.Keys) {
                if (!resource.Has(type, costs[type])) {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Stops at the first type, in dictionary order, that Has rejects, and reports only that
        /// type through missingResource; on success missingResource is left as it was.
        /// </summary>
        public bool CanPay(ResourceCollection resource, ref String missingResource) {
            foreach (String type in costs.Keys) {
                if (!resource.Has(type, costs[type])) {
                    missingResource = type;
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Checking the whole bill first means a failed payment leaves the collection unchanged;
        /// each cost is then applied as a negative change, e.g. a cost of 5 becomes
        /// ChangeAmount(type, -5).
        /// </summary>
        public bool Pay(ResourceCollection resource) {
            if (!CanPay(resource))
                return false;
            else {
                foreach (String type in costs.Keys)
                    resource.ChangeAmount(type, (-1) * costs[type]);
                return true;
            }
        }

        public void AddCost(String type, int amount) {
            if (costs == null)
                costs = new Dictionary<String, int>();
            // Adding the same type twice sums the amounts, so AddCost(x, 3) followed by AddCost(x,
            // 2) stores 5.
            if (costs.ContainsKey(type))
                costs[type] += amount;
            else
                costs[type] = amount;
        }

        internal ResourceCostCollection Clone()
        {
            ResourceCostCollection clone = new ResourceCostCollection();
            // The clone gets its own dictionary, so later AddCost calls on either copy do not
            // affect the other.
            clone.costs = new Dictionary<string, int>();
            foreach (var item in costs.Keys)
                clone.costs[item] = costs[item];
            return clone;
        }
    }

}
