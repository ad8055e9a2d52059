using System;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class HealUnit : GalsaNia.BW.Game.Core.Triggers.Action
    {
        public GalsaNia.BW.Game.Core.Units.TagCollection IncludeTags { get; set; }
        public GalsaNia.BW.Game.Core.Units.TagCollection ExcludeTags { get; set; }

        public override void Execute(GalsaNia.BW.Game.Core.Triggers.IEventContext e) { throw new NotImplementedException(); }
    }
}
