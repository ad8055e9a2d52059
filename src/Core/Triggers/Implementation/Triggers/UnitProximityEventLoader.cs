/*
 * Converts a UnitProximity trigger event to and from a node. The node holds the event's distance
 * and two child nodes for the triggering and target unit filters, which are built and saved
 * through FilterFactory.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    class UnitProximityEventLoader : ILoader<TriggerEvent>
    {
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            // Other types, or a node with no type attribute, yield null.
            if (triggerNode.GetAttribute("type", "") != "UnitProximity")
                return null;

            UnitProximityTriggerEvent evt = new UnitProximityTriggerEvent();
            // Distance defaults to 1 when absent, which matches Save leaving the attribute out
            // when it equals 1.
            evt.Distance = triggerNode.GetAttribute<int>("distance", 1);
            IGraphSerializer filterNode = triggerNode.GetChildNode("triggeringunitfilter");
            // A missing filter node leaves that filter as the newly created event holds it.
            if (filterNode != null)
                evt.TriggeringUnitFilter = FilterFactory.CreateUnitFilter(filterNode);
            filterNode = triggerNode.GetChildNode("targetunitfilter");
            if (filterNode != null)
                evt.TargetUnitFilter = FilterFactory.CreateUnitFilter(filterNode);
            return evt;
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            UnitProximityTriggerEvent ev = triggerEvent as UnitProximityTriggerEvent;
            if (ev != null) {
                triggerNode.SetAttribute("type", "UnitProximity");
                if (ev.Distance != 1)
                    triggerNode.SetAttribute("distance", ev.Distance);
                // Both filter nodes are always written, so a reloaded event always passes both
                // through CreateUnitFilter.
                IGraphSerializer n = triggerNode.CreateChildNode("triggeringunitfilter");
                FilterFactory.SaveIUnitFilter(n, ev.TriggeringUnitFilter);
                n = triggerNode.CreateChildNode("targetunitfilter");
                FilterFactory.SaveIUnitFilter(n, ev.TargetUnitFilter);

                return true;
            }
            // Returns false without writing anything for other event types.
            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new UnitProximityTriggerEvent();
        }

        public string Name { get { return "Unit Proximity"; } }
    }
}
