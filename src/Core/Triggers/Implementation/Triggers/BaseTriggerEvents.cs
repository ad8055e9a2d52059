/*
 * Composite trigger events keep a list of sub-events, register and unregister each of them with
 * the game, and subscribe to their Triggered events. OneTriggeredEvent fires every time any
 * sub-event fires. HasUnitTriggerEvent fires when some unit in the game matches its filter. It
 * checks at registration and again after every unit addition or team change.
 * CompositeTriggerEventLoader stores a composite as a type attribute plus a "subEvents" node
 * holding one "event" node per sub-event. The sub-events themselves go through the game's event
 * loaders, so composites can nest, and subclass-specific data is left to the abstract hooks.
 */
using System.Collections.Generic;
using System.ComponentModel;

using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Missions.Abilities;
using GalsaNia.BW.Game.Core.Notifications;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers.Conditions;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public abstract class CompositeTriggerEvent : TriggerEvent
    {
        /// <summary>
        /// SubEvents and SubEventsInternal both return this same list, not a copy.
        /// </summary>
        private readonly List<TriggerEvent> _subEvents;

        protected CompositeTriggerEvent()
        {
            _subEvents = new List<TriggerEvent>();
        }

        public sealed override bool SupportsSubEvents
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The composite itself registers nothing with the game; only its sub-events do.
        /// </summary>
        public override void RegisterWithGame(GameInstance game)
        {
            foreach (TriggerEvent triggerEvent in _subEvents)
                triggerEvent.RegisterWithGame(game);
        }

        public override void UnregisterFromGame()
        {
            foreach (TriggerEvent triggerEvent in _subEvents)
                triggerEvent.UnregisterFromGame();
        }

        /// <summary>
        /// Subscription happens here, not in RegisterWithGame. Adding the same event twice
        /// subscribes twice, so each of its triggers would then reach OnSubEventTriggered twice.
        /// </summary>
        public override void AddSubEvent(TriggerEvent @event)
        {
            _subEvents.Add(@event);
            RegisterEvent(@event);
        }

        private void RegisterEvent(TriggerEvent @event)
        {
            @event.Triggered += OnSubEventTriggered;
        }

        /// <summary>
        /// Removes the first occurrence and one subscription; the sub-event stays registered with
        /// the game if it already was.
        /// </summary>
        public override void RemoveSubEvent(TriggerEvent @event)
        {
            _subEvents.Remove(@event);
            UnregisterEvent(@event);
        }

        private void UnregisterEvent(TriggerEvent @event)
        {
            @event.Triggered -= OnSubEventTriggered;
        }

        /// <summary>
        /// The sender is cast to TriggerEvent, so a sub-event raising Triggered with any other
        /// sender throws InvalidCastException.
        /// </summary>
        private void OnSubEventTriggered(object sender, ItemEventArgs<IEventContext> e)
        {
            OnSubEventTriggered((TriggerEvent)sender, e.Value);
        }

        /// <summary>
        /// Does nothing by default; subclasses decide whether a sub-event firing fires the
        /// composite.
        /// </summary>
        protected virtual void OnSubEventTriggered(TriggerEvent e, IEventContext c)
        {
        }

        public sealed override IEnumerable<TriggerEvent> SubEvents
        {
            get
            {
                return _subEvents;
            }
        }

        /// <summary>
        /// Edits made through this list skip the Triggered subscription that AddSubEvent and
        /// RemoveSubEvent manage.
        /// </summary>
        protected IList<TriggerEvent> SubEventsInternal
        {
            get
            {
                return _subEvents;
            }
        }
    }

    public class OneTriggeredEvent : CompositeTriggerEvent
    {
        /// <summary>
        /// Passes the sub-event's context on unchanged, so any single sub-event is enough to fire
        /// this event.
        /// </summary>
        protected override void OnSubEventTriggered(TriggerEvent e, IEventContext c)
        {
            base.OnSubEventTriggered(e, c);
            this.OnTriggered(new ItemEventArgs<IEventContext>(c));
        }
    }

    public class HasUnitTriggerEvent : TriggerEvent
    {
        private IUnitFilter _unitFilter;
        private UnitManager _units;

        /// <summary>
        /// The immediate Check lets a unit that already matches trigger the event at registration,
        /// without waiting for a unit to be added.
        /// </summary>
        public override void RegisterWithGame(GameInstance game)
        {
            _units = game.Units;

            _units.OnUnitAdded += this.OnUnitAdded;
            _units.OnUnitChangedTeam += this.OnUnitChangedTeam;
            Check();
        }

        void OnUnitChangedTeam(object sender, UnitChangedEventArgs e)
        {
            Check();
        }

        void OnUnitAdded(object sender, UnitEventArgs e)
        {
            Check();
        }

        /// <summary>
        /// The null check makes a call without an earlier registration, or a second call, do
        /// nothing.
        /// </summary>
        public override void UnregisterFromGame()
        {
            if (_units != null)
            {
                _units.OnUnitAdded -= this.OnUnitAdded;
                _units.OnUnitChangedTeam -= this.OnUnitChangedTeam;
                _units = null;
            }
        }

        /// <summary>
        /// Fires at most once per check, even when several units match, and passes a new empty
        /// EventContext. It can fire again on every later addition or team change while a match
        /// exists. UnitFilter must be set first, or Match throws.
        /// </summary>
        private void Check()
        {
            foreach (Unit unit in _units.GetUnits())
            {
                if (_unitFilter.Match(unit))
                {
                    OnTriggered(new ItemEventArgs<IEventContext>(new EventContext()));
                    break;
                }
            }
        }
        [Browsable(false)]
        public IUnitFilter UnitFilter
        {
            get
            {
                return _unitFilter;
            }
            set
            {
                _unitFilter = value;
            }
        }

        public override string ToString()
        {
            return string.Format("Has a unit matching {0}", _unitFilter);
        }
    }


    public abstract class CompositeTriggerEventLoader<T> : ILoader<TriggerEvent> where T : CompositeTriggerEvent
    {
        const string KeySubEvents = "subEvents";
        const string KeyEvent = "event";
        const string KeyType = "type";

        protected abstract void LoadSubClass(T @event, IGraphSerializer serializer);
        protected abstract void SaveSubClass(T item, IGraphSerializer serializer);

        protected abstract string TypeName { get; }
        protected abstract T CreateNewCompositeEvent();
        public abstract string Name { get; }

        /// <summary>
        /// A type attribute that is missing reads as an empty string, so it fails the comparison
        /// and null is returned without reading further. Each nested event is attached through
        /// AddSubEvent, which also subscribes to it. LoadSubClass runs last, once the sub-events
        /// are already present.
        /// </summary>
        public TriggerEvent Load(IGraphSerializer serializer)
        {
            if (serializer.GetAttribute(KeyType, string.Empty) != TypeName)
                return null;

            T item = CreateNewCompositeEvent();

            IGraphSerializer xmlSubEvents = serializer.GetChildNode(KeySubEvents);
            foreach (IGraphSerializer xmlEvent in xmlSubEvents.GetChildNodes(KeyEvent))
            {
                item.AddSubEvent(GameApplication.Instance.Game.EventLoaders.Load(xmlEvent));
            }
            LoadSubClass(item, serializer);
            return item;
        }


        /// <summary>
        /// For a match, writes the type, then one "event" node per sub-event in list order, then
        /// the subclass data; other event types give false with nothing written.
        /// </summary>
        public bool Save(TriggerEvent item, IGraphSerializer serializer)
        {
            T compositeEvent = item as T;
            if (compositeEvent == null)
                return false;

            serializer.SetAttribute(KeyType, TypeName);

            IGraphSerializer xmlSubEvents = serializer.CreateChildNode(KeySubEvents);
            foreach (TriggerEvent triggerEvent in compositeEvent.SubEvents)
            {
                IGraphSerializer xmlEvent = xmlSubEvents.CreateChildNode(KeyEvent);
                GameApplication.Instance.Game.EventLoaders.Save(triggerEvent, xmlEvent);
            }
            SaveSubClass(compositeEvent, serializer);
            return true;
        }

        /// <summary>
        /// Returns a composite with no sub-events.
        /// </summary>
        public TriggerEvent CreateNew()
        {
            return CreateNewCompositeEvent();
        }
    }
}
