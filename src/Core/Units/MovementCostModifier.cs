/*
 * Wraps another move-cost provider and lets a unit's property modifiers change each per-terrain
 * cost, while default and transit costs pass through unchanged. Each cost id n is looked up as the
 * property name "moveCostId_n".
 */
using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units
{
    public class MovementCostModifier : IMoveCostProvider 
    {
        private IMoveCostProvider _innerProvider;
        private Unit _unit;
        private static List<string> moveCostID = new List<string>();
        private const int maxMoveCostId=10;

        public MovementCostModifier(IMoveCostProvider innerProvider, Unit unit)
        {
            _innerProvider = innerProvider;
            _unit = unit;
            // The static name list is shared by all instances and filled for ids 0 through 10;
            // later constructions find it full and add nothing.
            for (int i = moveCostID.Count; i <= maxMoveCostId; i++)
            {
                moveCostID.Add("moveCostId_" + i);
            } 
        }


        #region IMoveCostProvider Members

        public int GetDefaultCost()
        {
            return _innerProvider.GetDefaultCost();
        }

        public int GetCost(int moveCostId)
        {
            
            // Ids above 10 have no name, so the list index throws. The modified value is rounded
            // up, so 2.3 becomes 3.
            return (int)Math.Ceiling(_unit.ModifyProperty(null,moveCostID[moveCostId], _innerProvider.GetCost(moveCostId)));


        }

        public bool MayEnter(int moveCostId)
        {
            return GetCost(moveCostId) > 0;//no infinite movecosts for movement allowed
        }

        public bool MayEnterAny(IEnumerable<int> moveCostIds)
        {
            foreach (int move in moveCostIds)
            {
                // Returns true at the first id whose modified cost is positive, and false for an
                // empty sequence.
                if (GetCost(move) > 0)
                    return true;
            }
            return false;
        }

        public int GetTransitCost(int fromMapId, int toMapId)
        {
            return _innerProvider.GetTransitCost(fromMapId, toMapId);
        }

        #endregion


     
    }
}
