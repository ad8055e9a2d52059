using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.EventArguments;

namespace GalsaNia.BW.Game.Core.Triggers
{
    public abstract class TriggerEvent
    {
        public virtual bool SupportsSubEvents { get; set; }

        public virtual void RegisterWithGame(Game.GameInstance game) { }

        public virtual void UnregisterFromGame() { }

        public virtual void AddSubEvent(TriggerEvent @event) { }

        public virtual void RemoveSubEvent(TriggerEvent @event) { }

        public void Dispose() { throw new NotImplementedException(); }

        public virtual IEnumerable<TriggerEvent> SubEvents { get; set; }
        public event EventHandler<ItemEventArgs<IEventContext>> Triggered;

        protected void OnTriggered(ItemEventArgs<IEventContext> itemEventArgs) { throw new NotImplementedException(); }
    }
}
