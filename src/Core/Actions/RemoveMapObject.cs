using System;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class RemoveMapObject : GalsaNia.BW.Game.Core.Triggers.Action
    {
        public override void Execute(Triggers.IEventContext e) { throw new NotImplementedException(); }
    }
}
