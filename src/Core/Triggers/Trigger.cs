/*
 * Ties one TriggerEvent to an optional Condition and a collection of actions: while subscribed to
 * the event's Triggered, each firing checks the remaining uses and the condition against the event
 * context, then runs every action with that context. TriggerCount of -1 means unlimited, a
 * positive value counts down after each run, and zero stops the trigger. RegisterWith and
 * UnregisterFrom pass the game to the parts, and Dispose disposes them once.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Triggers
{
    public class Trigger : IDisposable
    {
        readonly ActionCollection _actions;

        TriggerEvent _triggerEvent;
        Condition _condition;
        [NonSerialized]
        private bool _disposed;

        int _triggerCount;
        string _name;

        public int TriggerCount
        {
            get { return _triggerCount; }
            set { _triggerCount = value; }
        }

        public Trigger()
        {
            _actions = new ActionCollection();
            _name = string.Empty;
            // -1 means no limit, because the handler only decrements positive counts, so a
            // negative value never reaches zero.
            _triggerCount = -1;
        }

        public Trigger(IEnumerable<Action> actions)
            : this()
        {
            // A null sequence is treated as empty, leaving the trigger with no actions.
            if (actions == null)
                actions = new ActionCollection();

            foreach (Action a in actions)
                _actions.Add(a);
        }

        public Condition Condition
        {
            get { return _condition; }
            set { _condition = value; }
        }

        public ActionCollection Actions
        {
            get { return _actions; }
        }

        public TriggerEvent TriggerEvent
        {
            get { return _triggerEvent; }
            set
            {
                // Reassigning the same event returns early. A new event gets the handler detached
                // from the old one before it is attached, so the trigger holds one subscription at
                // a time.
                if (value == _triggerEvent)
                    return;

                UnregisterTrigger();
                _triggerEvent = value;
                RegisterTrigger();
            }
        }

        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        private void RegisterTrigger()
        {
            if (_triggerEvent != null)
                _triggerEvent.Triggered += OnTriggerEventTriggered;
        }

        private void OnTriggerEventTriggered(object sender, ItemEventArgs<IEventContext> e)
        {
            // Zero means the allowed uses are used up.
            if (TriggerCount == 0)
                return;

            if (_actions == null)
                return;

            if (_condition != null && !_condition.Evaluate(e.Value))
                return;

            _actions.ExecuteAll(e.Value);
            // The count drops only after the actions ran, not when the condition failed. Example:
            // a count of 2 runs twice, reaches 0, and ignores later firings.
            if (TriggerCount > 0)
                _triggerCount--;
        }

        private void UnregisterTrigger()
        {
            if (_triggerEvent != null)
                _triggerEvent.Triggered -= OnTriggerEventTriggered;
        }

        public void RegisterWith(GameInstance game)
        {
            if (_condition != null)
                _condition.RegisterWithGame(game);
            _actions.RegisterWithGame(game);
            if (_triggerEvent != null)
                _triggerEvent.RegisterWithGame(game);
        }

        internal void UnregisterFrom()
        {
            if (_condition != null)
                _condition.UnregisterFrom();
            if (_triggerEvent != null)
                _triggerEvent.UnregisterFromGame();
            _actions.UnregisterFromGame();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool explicitCall)
        {
            // Repeated Dispose calls do nothing after the first.
            if (_disposed)
                return;

            // Parts are disposed only on an explicit call, since from the finalizer they may
            // already have been finalized.
            if (explicitCall)
            {
                _actions.Dispose();
                if (_condition != null)
                    _condition.Dispose();
                if (_triggerEvent != null)
                    _triggerEvent.Dispose();
            }
            _disposed = true;
        }

        ~Trigger()
        {
            Dispose(false);
        }
    }
}
