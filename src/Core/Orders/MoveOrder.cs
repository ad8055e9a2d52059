using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class MoveOrder : Order
    {
        public MoveOrder()
        {
        }

        public MoveOrder(Units.Unit unit, List<Hex> path) : base(unit)
        {
            MovePath = path;
        }

        public IEnumerable<Hex> MovePath { get; set; }
    }
}
