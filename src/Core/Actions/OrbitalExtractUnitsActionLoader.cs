/*
 * Reads and writes an OrbitalExtractUnits trigger action as a serializer node. A "type" attribute
 * marks the node, and an optional "filter" child holds the unit filter. Load builds the action
 * from a matching node, Save writes one back, and CreateNew gives a blank action.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class OrbitalExtractUnitsActionLoader : ILoader<Action>
    {
        private const string TypeKey = "OrbitalExtractUnits";

        public string Name
        {
            get { return "Extract units to orbit"; }
        }

        public Action CreateNew()
        {
            return new OrbitalExtractUnits();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            var action = new OrbitalExtractUnits();
            IGraphSerializer filterNode = serializer.GetChildNode("filter");
            // Without a filter child, UnitFilter is never assigned. This matches Save, which
            // writes the child only for a non-null filter.
            if (filterNode != null)
                action.UnitFilter = FilterFactory.CreateUnitFilter(filterNode);
            return action;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as OrbitalExtractUnits;
            // Any other action class returns false before anything is written to the node.
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            if (action.UnitFilter != null)
                FilterFactory.SaveIUnitFilter(serializer.CreateChildNode("filter"), action.UnitFilter);
            return true;
        }
    }
}
