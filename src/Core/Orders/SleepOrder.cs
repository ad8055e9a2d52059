/*
 * An order adding nothing to Order; the second constructor passes its executer to the base.
 */
namespace GalsaNia.BW.Game.Core.Orders
{
  public class SleepOrder : Order
  {
      public SleepOrder()
      {
      }

      public SleepOrder(IOrderExecuter executer)
          : base(executer)
      {

      }

  }
}
