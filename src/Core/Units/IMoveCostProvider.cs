/*
 * Supplies movement costs per move-cost id, a default cost, costs for moving between maps, and
 * whether fields with given ids may be entered.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units
{
    public interface IMoveCostProvider
    {
        int GetCost(int moveCostId);

        int GetDefaultCost();

        int GetTransitCost(int fromMapId, int toMapId);

        bool MayEnter(int moveCostId);

        bool MayEnterAny(IEnumerable<int> moveCostIds);
    }
}
