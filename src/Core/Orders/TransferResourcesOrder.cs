using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;


namespace GalsaNia.BW.Game.Core.Orders
{
    /// <summary>
    /// Moves an amount of a resource from the executing unit to a target unit, kept by ID.
    /// </summary>
    public class TransferResourcesOrder : InteractOrder
    {
        protected string _targetUnitId;
        private int _amount;
        private string _resource;

        public int Amount
        {
            get { return _amount; }
        }

        public string ResourceType
        {
            get { return _resource; }
        }

        /// <summary>
        /// Looked up on each access, so it gives null once the target unit is gone from the
        /// context.
        /// </summary>
        public Unit TargetUnit
        {
            get { return _context.Find<Unit>(_targetUnitId); }
        }

        /// <summary>
        /// Parameterless constructor that OrderFactory needs to rebuild the order before
        /// Deserialize.
        /// </summary>
        public TransferResourcesOrder()
        {
        }

        public TransferResourcesOrder(Unit source, Unit target, string resource, int amount)
            : base(source)
        {
            _targetUnitId = target.UniqueID;
            _resource = resource;
            _amount = amount;
        }

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            // The child node name must match the one Deserialize reads.
            IGraphSerializer templateNode = orderNode.CreateChildNode("targetunit");
            templateNode.SetAttribute("id", _targetUnitId);
            templateNode.SetAttribute("resource", _resource);
            templateNode.SetAttribute("amount", (object)_amount);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            IGraphSerializer templateNode = orderNode.GetChildNode("targetunit");
            _targetUnitId = templateNode.GetAttribute("id", "");
            _resource = templateNode.GetAttribute("resource", "");
            // A missing amount reads as 0.
            _amount = templateNode.GetAttribute<int>("amount", 0);
        }
    }
}
