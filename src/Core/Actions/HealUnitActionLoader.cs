/*
 * Loader for the HealUnit action: it stores the include and exclude tag collections under
 * "include_for" and "exclude_for", next to the "type" marker. Load gives back null for nodes of
 * another type, and Save gives back false for actions of another class.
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
    public class HealUnitActionLoader : ILoader<Action>
    {
        private const string TypeKey = "HealUnit";

        public string Name
        {
            get { return "Heal a unit"; }
        }

        public Action CreateNew()
        {
            return new HealUnit();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // Both tag sets are read through TagCollection.LoadTags with the same keys and flag
            // that Save passes to SaveTags.
            return new HealUnit
            {
                IncludeTags = TagCollection.LoadTags(serializer, "include_for", false),
                ExcludeTags = TagCollection.LoadTags(serializer, "exclude_for", false)
            };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as HealUnit;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            // A null tag collection is not written, and the other collection is still saved.
            if (action.IncludeTags != null)
                action.IncludeTags.SaveTags(serializer, "include_for", false);
            if (action.ExcludeTags != null)
                action.ExcludeTags.SaveTags(serializer, "exclude_for", false);
            return true;
        }
    }
}
