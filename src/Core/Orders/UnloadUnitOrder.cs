/*
 * Orders a container unit to unload one unit onto a field. The unit to unload is saved by ID under
 * "unload", and the field as a "field" child. The unit is resolved from the registry at execution,
 * while the field is rebuilt directly on load.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnloadUnitOrder : Order
    {
        private string _unitToUnloadId;

        public UnloadUnitOrder()
        {
        }

        public UnloadUnitOrder(Units.Unit containerUnit, Units.Unit unitToUnload, Hex targetField) : base(containerUnit)
        {
            UnitToUnload = unitToUnload;
            TargetField = targetField;
        }

        public Units.Unit UnitToUnload { get; set; }
        public Hex TargetField { get; set; }

        public override bool Execute(ObjectRegistry executionContext)
        {
            // Only the unit needs resolving, because Deserialize has already rebuilt TargetField
            // as a Hex.
            UnitToUnload = ResolveUnit(UnitToUnload, _unitToUnloadId, executionContext);
            return base.Execute(executionContext);
        }

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            SerializeUnit(orderNode, "unload", UnitToUnload);
            // A null field writes no child, and Deserialize then reads back null.
            SerializeHex(orderNode, "field", TargetField);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            _unitToUnloadId = orderNode.GetAttribute("unload", null);
            // A missing "unload" attribute leaves the ID null, and ResolveUnit then returns null.
            TargetField = DeserializeHex(orderNode.GetChildNode("field"));
        }
    }
}
