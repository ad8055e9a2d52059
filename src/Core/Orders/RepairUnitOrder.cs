namespace GalsaNia.BW.Game.Core.Orders
{
    public class RepairUnitOrder : Order
    {
        public RepairUnitOrder()
        {
        }

        public RepairUnitOrder(IOrderExecuter executer) : base(executer)
        {
        }

        public Units.Unit TargetUnit { get; set; }
    }
}
