/*
 * Turns orders into graph nodes and back, recording the concrete order type so DeserializeOrder
 * can rebuild the same subclass before it reads its own fields.
 */
using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class OrderFactory
    {
        public static Order DeserializeOrder(IGraphSerializer orderNode)
        {
            string orderType = orderNode.GetAttribute("type", "");
            // The type attribute must name a concrete Order subclass with a public parameterless
            // constructor; an unresolvable, abstract or non-Order type throws
            // InvalidOperationException.
            Type orderTypeInfo = Type.GetType(orderType);
            if (orderTypeInfo == null || orderTypeInfo.IsAbstract || !typeof(Order).IsAssignableFrom(orderTypeInfo))
                throw new InvalidOperationException("Unknown order type: " + orderType);
            Order order = (Order)Activator.CreateInstance(orderTypeInfo);
            order.Deserialize(orderNode);
            return order;
        }

        public static void SerializeOrder(Order order, IGraphSerializer orderNode)
        {
            orderNode.SetAttribute("type", order.GetType());
            order.Serialize(orderNode);
        }
    }
}
