/*
 * Reads and writes the RemoveMapObject trigger action as a serializer node holding only its type
 * attribute, since the action has no settings. Load gives a fresh action for a matching node, Save
 * marks the node, and CreateNew gives a blank action.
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
    public class RemoveMapObjectActionLoader : ILoader<Action>
    {
        private const string TypeKey = "RemoveMapObject";

        public string Name
        {
            get { return "Remove a map object"; }
        }

        public Action CreateNew()
        {
            return new RemoveMapObject();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // Every matching node yields an identical action; no other attributes are read.
            return new RemoveMapObject();
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as RemoveMapObject;
            // Another action class returns false and leaves the node unchanged.
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);

            return true;
        }
    }
}
