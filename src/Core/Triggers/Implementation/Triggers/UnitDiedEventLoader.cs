/*
 * Turns a trigger node whose type attribute is "UnitDied" into a UnitDiedTriggerEvent and writes
 * such events back, handing the optional unit filter to FilterFactory in both directions. Load
 * returns null for any other type, and Save returns false for events of any other class, so the
 * caller can try another loader.
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    class UnitDiedEventLoader : ILoader<TriggerEvent>
    {

        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            if (triggerNode.GetAttribute("type","") != "UnitDied")
                return null;

            UnitDiedTriggerEvent unitDiedEvent = new UnitDiedTriggerEvent();

            IGraphSerializer filterSerializer = triggerNode.GetChildNode("filter");
            // Without a filter child node the event keeps whatever UnitFilter its constructor
            // gives it.
            if (filterSerializer != null)
                unitDiedEvent.UnitFilter = FilterFactory.CreateUnitFilter(filterSerializer);

            return unitDiedEvent;
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            UnitDiedTriggerEvent unitDiedEvent = triggerEvent as UnitDiedTriggerEvent;
            if (unitDiedEvent != null)
            {
                triggerNode.SetAttribute("type", "UnitDied");
                IGraphSerializer filterNode = triggerNode.CreateChildNode("filter");
                FilterFactory.SaveIUnitFilter(filterNode, unitDiedEvent.UnitFilter);
                return true;
            }
            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new UnitDiedTriggerEvent();
        }

        public string Name
        {
            get { return "Unit Died"; }
        }
    }
}
