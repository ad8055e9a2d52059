using System;

namespace GalsaNia.BW.Game.Core.Triggers
{
    public abstract class Condition
    {
        public virtual void RegisterWithGame(Game.GameInstance game) { }

        public virtual bool Evaluate(IEventContext iEventContext) { throw new NotImplementedException(); }

        public void UnregisterFrom() { throw new NotImplementedException(); }

        public void Dispose() { throw new NotImplementedException(); }
    }
}
