/*
 * Reads and writes the "AllDestroyed" trigger event in serialized trigger nodes, together with an
 * optional unit filter kept in a "filter" child node. Load returns null and Save returns false
 * when the node or event is of some other kind, so a non-match is signalled rather than thrown.
 * CreateNew gives a blank event with no filter read.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    class AllDestroyedEventLoader : ILoader<TriggerEvent>
    {
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            if (triggerNode.GetAttribute("type", "") != "AllDestroyed")
            {
                return null;
            }
            var allDestroyedEvent = new AllDestroyedTriggerEvent();

            // When there is no filter node, the event keeps the UnitFilter it was constructed
            // with.
            IGraphSerializer child = triggerNode.GetChildNode("filter");
            if (child != null)
                allDestroyedEvent.UnitFilter = FilterFactory.CreateUnitFilter(child);
            return allDestroyedEvent;
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            var allDestroyedEvent = triggerEvent as AllDestroyedTriggerEvent;
            if (allDestroyedEvent != null)
            {
                triggerNode.SetAttribute("type", "AllDestroyed");
                // The filter child is always written, which matches the lookup Load performs.
                IGraphSerializer node = triggerNode.CreateChildNode("filter");
                FilterFactory.SaveIUnitFilter(node, allDestroyedEvent.UnitFilter);
                return true;
            }
            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new AllDestroyedTriggerEvent();
        }

        public string Name
        {
            // Display name, separate from the "AllDestroyed" type key used in the data.
            get { return "No unit left"; }
        }
    }
}
