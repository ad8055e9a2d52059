/*
 * Orders a unit to act on one map field. The field is written as a "field" child with x and y and
 * read back into a new Hex.
 */
using GalsaNia.BW.Game.Core.Resources;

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

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            // SerializeHex writes nothing for a null field.
            SerializeHex(orderNode, "field", TargetField);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            // A missing "field" child makes TargetField null.
            TargetField = DeserializeHex(orderNode.GetChildNode("field"));
        }
    }
}
