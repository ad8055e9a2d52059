namespace GalsaNia.BW.Game.Core.Orders
{
    public class InteractOrder : Order
    {
        protected GalsaNia.BW.Game.Core.Units.Modules.InteractContext _context;

        public InteractOrder(Units.Unit executer) : base(executer)
        {
        }

        protected InteractOrder()
        {
        }
    }
}
