using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units
{
    public class AmphibiousMovementcostDecorator : IMoveCostProvider
    {
        public AmphibiousMovementcostDecorator(IMoveCostProvider result) { throw new NotImplementedException(); }

        public int GetCost(int moveCostId) { throw new NotImplementedException(); }

        public int GetDefaultCost() { throw new NotImplementedException(); }

        public int GetTransitCost(int fromMapId, int toMapId) { throw new NotImplementedException(); }

        public bool MayEnter(int moveCostId) { throw new NotImplementedException(); }

        public bool MayEnterAny(IEnumerable<int> moveCostIds) { throw new NotImplementedException(); }
    }
}
