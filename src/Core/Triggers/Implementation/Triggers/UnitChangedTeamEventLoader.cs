/*
 * Converts between trigger nodes whose type attribute is "UnitChangedTeam" and
 * UnitChangedTeamEvent objects. Load builds the event and reads its optional filter, and returns
 * null for any other type. Save writes the type and a filter child, and returns false when given
 * another kind of event. CreateNew supplies a blank event under the name "Unit Changed Team".
 */
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Reads and writes trigger events of type "UnitChangedTeam" with an optional unit filter.
    /// </summary>
    class UnitChangedTeamEventLoader : ILoader<TriggerEvent>
    {
        public TriggerEvent Load(IGraphSerializer triggerNode)
        {
            // The type comparison is exact and case-sensitive, and a missing attribute counts as
            // the empty string.
            if (triggerNode.GetAttribute("type", "") != "UnitChangedTeam")
                return null;

            UnitChangedTeamEvent unitChangedTeamEvent = new UnitChangedTeamEvent();

            // Without a "filter" child the event's filter is left as constructed.
            IGraphSerializer filterSerializer = triggerNode.GetChildNode("filter");
            if (filterSerializer != null)
                unitChangedTeamEvent.UnitFilter = FilterFactory.CreateUnitFilter(filterSerializer);

            return unitChangedTeamEvent;
        }

        public bool Save(TriggerEvent triggerEvent, IGraphSerializer triggerNode)
        {
            UnitChangedTeamEvent unitChangedTeamEvent = triggerEvent as UnitChangedTeamEvent;
            if (unitChangedTeamEvent != null)
            {
                triggerNode.SetAttribute("type", "UnitChangedTeam");
                // The filter child is written even when UnitFilter is null. Saving twice into the
                // same node creates two children.
                IGraphSerializer filterNode = triggerNode.CreateChildNode("filter");
                FilterFactory.SaveIUnitFilter(filterNode, unitChangedTeamEvent.UnitFilter);
                return true;
            }
            return false;
        }

        public TriggerEvent CreateNew()
        {
            return new UnitChangedTeamEvent();
        }

        public string Name
        {
            get { return "Unit Changed Team"; }
        }
    }
}
