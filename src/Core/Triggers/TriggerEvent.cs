/*
 * Base class of the trigger events. Subclasses hook game events in RegisterWithGame, unhook them
 * in UnregisterFromGame, and call OnTriggered to raise Triggered with an event context. A leaf
 * event reports no sub-events and throws NotSupportedException when asked to add or remove one;
 * composite events override these members. Dispose unhooks the event and drops every Triggered
 * subscriber.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.EventArguments;

namespace GalsaNia.BW.Game.Core.Triggers
{
    /// <summary>
    /// Something that happens in the game and fires Triggered; composite events hold sub-events.
    /// </summary>
    public abstract class TriggerEvent
    {
        public event EventHandler<ItemEventArgs<IEventContext>> Triggered;

        public virtual bool SupportsSubEvents
        {
            get { return false; }
        }

        public virtual IEnumerable<TriggerEvent> SubEvents
        {
            // A new empty array on every call, never null.
            get { return new TriggerEvent[0]; }
        }

        public virtual void RegisterWithGame(Game.GameInstance game)
        {
        }

        public virtual void UnregisterFromGame()
        {
        }

        public virtual void AddSubEvent(TriggerEvent @event)
        {
            throw new NotSupportedException(GetType().Name + " has no sub-events.");
        }

        public virtual void RemoveSubEvent(TriggerEvent @event)
        {
            throw new NotSupportedException(GetType().Name + " has no sub-events.");
        }

        public void Dispose()
        {
            UnregisterFromGame();
            // After Dispose, a later OnTriggered call reaches no subscriber.
            Triggered = null;
        }

        protected void OnTriggered(ItemEventArgs<IEventContext> itemEventArgs)
        {
            // The delegate is copied first, so a subscriber removed between the check and the call
            // cannot cause a null invocation.
            var handler = Triggered;
            if (handler != null)
                handler(this, itemEventArgs);
        }
    }
}
