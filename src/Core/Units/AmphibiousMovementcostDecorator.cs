using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units
{
    /// <summary>
    /// Move costs of an amphibious unit: those of the provider it wraps. Whether the unit is afloat
    /// is kept by its movement module (the "afloat" tag).
    /// </summary>
    public class AmphibiousMovementcostDecorator : IMoveCostProvider
    {
        private readonly IMoveCostProvider _inner;

        public AmphibiousMovementcostDecorator(IMoveCostProvider inner)
        {
            _inner = inner;
        }

        public int GetCost(int moveCostId)
        {
            return _inner.GetCost(moveCostId);
        }

        public int GetDefaultCost()
        {
            return _inner.GetDefaultCost();
        }

        public int GetTransitCost(int fromMapId, int toMapId)
        {
            return _inner.GetTransitCost(fromMapId, toMapId);
        }

        public bool MayEnter(int moveCostId)
        {
            return _inner.MayEnter(moveCostId);
        }

        public bool MayEnterAny(IEnumerable<int> moveCostIds)
        {
            return _inner.MayEnterAny(moveCostIds);
        }
    }
}
