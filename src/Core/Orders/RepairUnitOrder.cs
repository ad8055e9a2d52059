/*
 * Orders a repair of a target unit. The executer is any IOrderExecuter, not only a unit. The
 * target is saved by ID under "target" and resolved from the registry when the order executes.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class RepairUnitOrder : Order
    {
        private string _targetUnitId;

        public RepairUnitOrder()
        {
        }

        /// <summary>
        /// With an executer that is not a unit, the inherited Executer property returns null, but
        /// Execute still uses this executer.
        /// </summary>
        public RepairUnitOrder(IOrderExecuter executer) : base(executer)
        {
        }

        public Units.Unit TargetUnit { get; set; }

        public override bool Execute(ObjectRegistry executionContext)
        {
            // A deserialized order has only the ID, so the target is looked up before the executer
            // acts.
            TargetUnit = ResolveUnit(TargetUnit, _targetUnitId, executionContext);
            return base.Execute(executionContext);
        }

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            SerializeUnit(orderNode, "target", TargetUnit);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            _targetUnitId = orderNode.GetAttribute("target", null);
        }
    }
}
