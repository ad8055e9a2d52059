using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units
{
    /// <summary>
    /// Move costs per move cost id, as the unit template lists them; key -1 holds the default cost
    /// for ids without an entry. A cost of zero or less means the terrain cannot be entered.
    /// </summary>
    public class MovementCost : IMoveCostProvider
    {
        private const int DefaultKey = -1;
        private readonly Dictionary<int, int> _movementCosts;

        public MovementCost(Dictionary<int, int> movementCosts)
        {
            _movementCosts = movementCosts;
        }

        public int GetCost(int moveCostId)
        {
            int cost;
            if (_movementCosts.TryGetValue(moveCostId, out cost))
                return cost;
            return GetDefaultCost();
        }

        public int GetDefaultCost()
        {
            int cost;
            return _movementCosts.TryGetValue(DefaultKey, out cost) ? cost : -1;
        }

        /// <summary>
        /// Plain move costs put no rule on changing from one ground to another.
        /// </summary>
        public int GetTransitCost(int fromMapId, int toMapId)
        {
            return 0;
        }

        public bool MayEnter(int moveCostId)
        {
            return GetCost(moveCostId) > 0;
        }

        public bool MayEnterAny(IEnumerable<int> moveCostIds)
        {
            foreach (int moveCostId in moveCostIds)
            {
                if (MayEnter(moveCostId))
                    return true;
            }
            return false;
        }
    }
}
