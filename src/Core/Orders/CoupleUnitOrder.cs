/*
 * Orders one unit to couple to another. The partner is stored as its unique ID under "coupleto". A
 * deserialized order keeps only that ID and looks the unit up through ResolveUnit when it
 * executes.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class CoupleUnitOrder : Order
    {
        /// <summary>
        /// Set only by Deserialize and used only until Execute has resolved the partner unit.
        /// </summary>
        private string _unitToCoupleToId;

        public CoupleUnitOrder()
        {
        }

        public CoupleUnitOrder(Units.Unit unit, Units.Unit unitToCoupleTo) : base(unit)
        {
            UnitToCoupleTo = unitToCoupleTo;
        }

        public Units.Unit UnitToCoupleTo { get; set; }

        public override bool Execute(ObjectRegistry executionContext)
        {
            // The partner is resolved before the executer runs the order, so the executer sees a
            // unit and not just an ID. An already-set unit is kept unchanged.
            UnitToCoupleTo = ResolveUnit(UnitToCoupleTo, _unitToCoupleToId, executionContext);
            return base.Execute(executionContext);
        }

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            SerializeUnit(orderNode, "coupleto", UnitToCoupleTo);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            // A missing attribute yields null, and ResolveUnit then leaves the partner null.
            _unitToCoupleToId = orderNode.GetAttribute("coupleto", null);
        }
    }
}
