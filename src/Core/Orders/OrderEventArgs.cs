/*
 * Event data pairing an order with a success flag; the parameterless constructor leaves Order null
 * and Success false until they are set.
 */
using System;

namespace GalsaNia.BW.Game.Core.Orders {
  public class OrderEventArgs : EventArgs {
    private Order _Order;
    private bool _Success;

    public OrderEventArgs () {}

    public OrderEventArgs (Order order, bool success) {
      Order = order;
      Success = success;
    }

    public Order Order {
      get { return _Order; }
      set {_Order = value;}
    }

    public bool Success {
      get {return _Success;}
      set {_Success = value;}
    }
  }
}
