/*
 * Orders one unit to interact with a target unit. The target is saved by ID under "target" and
 * looked up when the order executes. Before that, the base class stores the registry in _context
 * for later phases. Phase marks the step the interaction is in.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnitInteractOrder : InteractOrder
    {
        public enum UnitInteractPhase
        {
            Init,
            Main,
            Pre,
            Post,
            Close
        }

        private string _targetUnitId;

        public UnitInteractOrder()
        {
        }

        public UnitInteractOrder(Units.Unit unit, Units.Unit targetUnit) : base(unit)
        {
            TargetUnit = targetUnit;
        }

        public GalsaNia.BW.Game.Core.Units.Unit TargetUnit { get; set; }
        /// <summary>
        /// Phase is not written by Serialize, so a deserialized order holds the enum default, Init.
        /// </summary>
        public UnitInteractPhase Phase { get; set; }

        public override bool Execute(ObjectRegistry executionContext)
        {
            // The target must be resolved before base.Execute, which stores the context and hands
            // the order to the executer.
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
