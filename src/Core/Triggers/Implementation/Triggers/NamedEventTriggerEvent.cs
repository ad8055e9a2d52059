/*
 * Subscribes to the trigger manager's named events and fires with an empty context whenever the
 * sent name equals Event. RegisterWithGame stores the manager so that UnregisterFromGame removes
 * the handler from that same instance. Unregistering when not registered returns at once.
 */
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Fires when a NamedEvent action sends the event of this name.
    /// </summary>
    public class NamedEventTriggerEvent : TriggerEvent
    {
        private TriggerManager _triggers;

        public string Event { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            _triggers = game.Triggers;
            _triggers.NamedEventOccurred += OnNamedEvent;
        }

        public override void UnregisterFromGame()
        {
            if (_triggers == null)
                return;
            _triggers.NamedEventOccurred -= OnNamedEvent;
            _triggers = null;
        }

        private void OnNamedEvent(object sender, NamedEventEventArgs e)
        {
            // Ordinal string equality, so case matters, and a null Event matches only names that
            // are null.
            if (e.Event == Event)
                OnTriggered(new ItemEventArgs<IEventContext>(new EventContext()));
        }

        public override string ToString()
        {
            return string.Format("Event \"{0}\" occurred", Event);
        }
    }
}
