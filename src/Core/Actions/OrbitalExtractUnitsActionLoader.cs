using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class OrbitalExtractUnitsActionLoader : GalsaNia.BW.Game.Core.Resources.Serialization.ILoader<GalsaNia.BW.Game.Core.Triggers.Action>
    {
        // The type key this loader answers to (assumed from its name).
        private const string TypeKey = "OrbitalExtractUnits";

        public string Name
        {
            get { return "Extract units to orbit"; }
        }

        public Triggers.Action CreateNew()
        {
            return new OrbitalExtractUnits();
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
            if (!(item is OrbitalExtractUnits))
                return false;
            throw new NotImplementedException();
        }
    }
}
