/*
 * An InteractOrder that carries a unit-type string alongside its executing unit, storing it in a
 * "template" child node after the fields the base class writes.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;


namespace GalsaNia.BW.Game.Core.Orders
{
    public class ProduceUnitOrder : InteractOrder
    {
        protected string _unitType;

        public string UnitType
        {
            get { return _unitType; }
        }

        /// <summary>
        /// OrderFactory uses this through Activator.CreateInstance, and Deserialize then fills the
        /// fields.
        /// </summary>
        public ProduceUnitOrder()
        {
        }

        public ProduceUnitOrder(Unit executer, string unittype)
            : base(executer)
        {
            _unitType = unittype;
        }

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            IGraphSerializer templateNode = orderNode.CreateChildNode("template");
            templateNode.SetAttribute("type", _unitType);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            // Reads back what Serialize wrote; a missing type attribute yields an empty string.
            IGraphSerializer templateNode = orderNode.GetChildNode("template");
            _unitType = templateNode.GetAttribute("type", "");
        }
    }
}
