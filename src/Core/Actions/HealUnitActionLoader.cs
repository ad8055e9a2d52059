using System;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class HealUnitActionLoader : GalsaNia.BW.Game.Core.Resources.Serialization.ILoader<GalsaNia.BW.Game.Core.Triggers.Action>
    {
        public string Name => throw new NotImplementedException();

        public Triggers.Action CreateNew() { throw new NotImplementedException(); }

        public Triggers.Action Load(IGraphSerializer serializer) { throw new NotImplementedException(); }

        public bool Save(Triggers.Action item, IGraphSerializer serializer) { throw new NotImplementedException(); }
    }
}
