using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class ActivateDialogTransitionActionLoader : GalsaNia.BW.Game.Core.Resources.Serialization.ILoader<GalsaNia.BW.Game.Core.Triggers.Action>
    {
        // The type key this loader answers to (assumed from its name).
        private const string TypeKey = "ActivateDialogTransition";

        public string Name
        {
            get { return "Activate a dialog transition"; }
        }

        public Triggers.Action CreateNew()
        {
            return new ActivateDialogTransition();
        }

        public Triggers.Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            throw new NotImplementedException();
        }

        public bool Save(Triggers.Action item, IGraphSerializer serializer)
        {
            if (!(item is ActivateDialogTransition))
                return false;
            throw new NotImplementedException();
        }
    }
}
