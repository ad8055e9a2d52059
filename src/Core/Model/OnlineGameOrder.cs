/*
 * Data holder pairing an order id with its order data as text.
 */
namespace GalsaNia.BW.Game.Core.Model
{
    public class OnlineGameOrder
    {
        public int orderId;
        public string orderData;
    }
}
