/*
 * Reads and writes ActivateDialogTransition trigger actions as serializer nodes marked by a "type"
 * attribute. Load gives back null for a node of another type so that another loader can claim it,
 * and Save gives back false for an action of any other class. Both methods use the same attribute
 * keys, so an action that is saved and then loaded keeps its dialog, node, transition and active
 * values.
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
    public class ActivateDialogTransitionActionLoader : ILoader<Action>
    {
        private const string TypeKey = "ActivateDialogTransition";

        public string Name
        {
            get { return "Activate a dialog transition"; }
        }

        public Action CreateNew()
        {
            return new ActivateDialogTransition();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // When an attribute is missing, the names fall back to empty, the transition to 0, and
            // Active to true.
            return new ActivateDialogTransition
            {
                DialogName = serializer.GetAttribute("dialog", ""),
                NodeName = serializer.GetAttribute("node", ""),
                TransitionId = serializer.GetAttribute<int>("transition", 0),
                Active = serializer.GetAttribute<bool>("active", true)
            };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as ActivateDialogTransition;
            if (action == null)
                return false;
            // This is the value Load compares with TypeKey when it decides whether the node is its
            // own.
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("dialog", action.DialogName);
            serializer.SetAttribute("node", action.NodeName);
            serializer.SetAttribute("transition", action.TransitionId);
            serializer.SetAttribute("active", action.Active);
            return true;
        }
    }
}
