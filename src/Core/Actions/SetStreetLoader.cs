using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class SetStreetLoader : GalsaNia.BW.Game.Core.Resources.Serialization.ILoader<GalsaNia.BW.Game.Core.Triggers.Action>
    {
        // The type key this loader answers to (assumed from its name).
        private const string TypeKey = "SetStreet";

        public string Name
        {
            get { return "Set a street"; }
        }

        public Triggers.Action CreateNew() { throw new NotImplementedException(); }

        public Triggers.Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            throw new NotImplementedException();
        }

        public bool Save(Triggers.Action item, IGraphSerializer serializer)
        {
            // The action class this loader is for is not written yet, so no item can be one.
            return false;
        }
    }
}
