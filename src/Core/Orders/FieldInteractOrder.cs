namespace GalsaNia.BW.Game.Core.Orders
{
    public class FieldInteractOrder : Order
    {
        public FieldInteractOrder()
        {
        }

        public FieldInteractOrder(Units.Unit executer, Hex targetField) : base(executer)
        {
            TargetField = targetField;
        }

        public Hex TargetField { get; set; }
    }
}
