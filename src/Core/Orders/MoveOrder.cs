using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class MoveOrder : Order
    {
        public MoveOrder(Units.Unit unit, List<Hex> path) { }

        public bool Pending { get; set; }
        public IEnumerable<Hex> MovePath { get; set; }
    }
}
