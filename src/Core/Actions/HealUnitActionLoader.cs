using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class HealUnitActionLoader : GalsaNia.BW.Game.Core.Resources.Serialization.ILoader<GalsaNia.BW.Game.Core.Triggers.Action>
    {
        // The type key this loader answers to (assumed from its name).
        private const string TypeKey = "HealUnit";

        public string Name
        {
            get { return "Heal a unit"; }
        }

        public Triggers.Action CreateNew()
        {
            return new HealUnit();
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
            if (!(item is HealUnit))
                return false;
            throw new NotImplementedException();
        }
    }
}
