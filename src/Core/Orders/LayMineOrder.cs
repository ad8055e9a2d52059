/*
 * Declares an order type that adds no members of its own and passes its constructor arguments to
 * FieldInteractOrder.
 */
namespace GalsaNia.BW.Game.Core.Orders
{
    public class LayMineOrder : FieldInteractOrder
    {
        public LayMineOrder() : base()
        {
        }

        public LayMineOrder(Units.Unit executer, Hex targetField) : base(executer, targetField)
        {
        }

    }
}
