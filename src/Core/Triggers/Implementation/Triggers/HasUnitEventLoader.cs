/*
 * Converts between trigger nodes whose type attribute is "HasUnit" and HasUnitTriggerEvent
 * objects. Load returns null for a node of any other type, and Save returns false for any other
 * event type. CreateNew gives a blank event for the display name "Has Unit".
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Reads and writes trigger events of type "HasUnit" with an optional unit filter.
    /// </summary>
    class HasUnitEventLoader : ILoader<TriggerEvent>
    {
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            // A node without a type attribute reads as the empty string and is refused.
            if (triggerNode.GetAttribute("type", "") != "HasUnit")
                return null;

            HasUnitTriggerEvent hasUnitEvent = new HasUnitTriggerEvent();

            // Without a "filter" child the new event keeps the filter it was constructed with.
            IGraphSerializer filterSerializer = triggerNode.GetChildNode("filter");
            if (filterSerializer != null)
                hasUnitEvent.UnitFilter = FilterFactory.CreateUnitFilter(filterSerializer);

            return hasUnitEvent;
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            HasUnitTriggerEvent hasUnitEvent = triggerEvent as HasUnitTriggerEvent;
            if (hasUnitEvent != null)
            {
                triggerNode.SetAttribute("type", "HasUnit");
                // A "filter" child is created on every save, even when UnitFilter is null, and
                // FilterFactory writes into it.
                IGraphSerializer filterNode = triggerNode.CreateChildNode("filter");
                FilterFactory.SaveIUnitFilter(filterNode, hasUnitEvent.UnitFilter);
                // True tells the caller that this loader handled the event.
                return true;
            }
            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new HasUnitTriggerEvent();
        }

        public string Name
        {
            get { return "Has Unit"; }
        }
    }
}
