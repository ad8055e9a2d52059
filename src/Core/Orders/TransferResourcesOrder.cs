/*
 * An InteractOrder from a source unit that names a target unit, a resource and an amount. The
 * target is kept as its unique ID rather than a reference, so the order can be written to a
 * "targetunit" child node and read back. TargetUnit finds the unit again through the inherited
 * context each time it is read.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;


namespace GalsaNia.BW.Game.Core.Orders
{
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
        /// Returns whatever _context.Find gives for the stored ID, repeating the lookup on every
        /// access.
        /// </summary>
        public Unit TargetUnit
        {
            get { return _context.Find<Unit>(_targetUnitId); }
        }

        public TransferResourcesOrder()
        {
        }

        /// <summary>
        /// Only the target's UniqueID is kept, so the target is found again through TargetUnit.
        /// </summary>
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
            IGraphSerializer targetNode = orderNode.CreateChildNode("targetunit");
            targetNode.SetAttribute("id", _targetUnitId);
            targetNode.SetAttribute("resource", _resource);
            targetNode.SetAttribute("amount", _amount);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            IGraphSerializer targetNode = orderNode.GetChildNode("targetunit");
            _targetUnitId = targetNode.GetAttribute("id", "");
            _resource = targetNode.GetAttribute("resource", "");
            // Missing attributes fall back to an empty ID, an empty resource and an amount of 0.
            _amount = targetNode.GetAttribute<int>("amount", 0);
        }
    }
}
