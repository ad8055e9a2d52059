/*
 * Orders a unit to apply an effect named by a string. It also records the unit that triggered the
 * effect. The effect text is saved as an attribute. The triggering unit is saved by ID and
 * resolved from the registry when the order executes.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Orders
{
    public class UnitEffectOrder : Order
    {
        private string _triggeringUnitId;

        public UnitEffectOrder()
        {
        }

        public UnitEffectOrder(Units.Unit executer, string effect, Units.Unit triggeringUnit) : base(executer)
        {
            Effect = effect;
            TriggeringUnit = triggeringUnit;
        }

        public string Effect { get; set; }
        public GalsaNia.BW.Game.Core.Units.Unit TriggeringUnit { get; set; }

        public override bool Execute(ObjectRegistry executionContext)
        {
            // The triggering unit is looked up only when it is not already set and an ID was read.
            TriggeringUnit = ResolveUnit(TriggeringUnit, _triggeringUnitId, executionContext);
            return base.Execute(executionContext);
        }

        public override void Serialize(IGraphSerializer orderNode)
        {
            base.Serialize(orderNode);
            orderNode.SetAttribute("effect", Effect);
            SerializeUnit(orderNode, "triggering", TriggeringUnit);
        }

        public override void Deserialize(IGraphSerializer orderNode)
        {
            base.Deserialize(orderNode);
            // A missing "effect" attribute loads as an empty string, and a missing "triggering"
            // attribute loads as null, which leaves TriggeringUnit null.
            Effect = orderNode.GetAttribute("effect", "");
            _triggeringUnitId = orderNode.GetAttribute("triggering", null);
        }
    }
}
