/*
 * Stores the execution registry in _context before handing the order to its executer, so
 * subclasses can use the registry afterwards.
 */
namespace GalsaNia.BW.Game.Core.Orders
{
    public class InteractOrder : Order
    {
        protected ObjectRegistry _context;

        public InteractOrder(Units.Unit executer) : base(executer)
        {
        }

        protected InteractOrder()
        {
        }

        public override bool Execute(ObjectRegistry executionContext)
        {
            _context = executionContext;
            return base.Execute(executionContext);
        }
    }
}
