/*
 * Hooks the map's field-discovered event and fires for discoveries by one team, optionally only
 * for listed hexes. The hex is passed as "field" and the team as "team". The map is kept from
 * registration so that unregistering detaches from the same trigger. Unregistering twice, or
 * before registering, does nothing.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Fires when the team discovers one of the valid fields; with no fields any discovered field
    /// counts.
    /// </summary>
    public class FieldDiscoveredTriggerEvent : TriggerEvent
    {
        private Map _map;

        /// <summary>
        /// Team is an int that starts at 0, so unless it is set only team 0's discoveries count.
        /// </summary>
        public int Team { get; set; }
        public LinkedList<Hex> ValidHexes { get; set; }

        public FieldDiscoveredTriggerEvent()
        {
            ValidHexes = new LinkedList<Hex>();
        }

        public override void RegisterWithGame(GameInstance game)
        {
            _map = game.Map;
            _map.Trigger.FieldDiscovered += OnFieldDiscovered;
        }

        public override void UnregisterFromGame()
        {
            if (_map == null)
                return;
            _map.Trigger.FieldDiscovered -= OnFieldDiscovered;
            _map = null;
        }

        // The index is the discovering team.
        private void OnFieldDiscovered(object sender, IndexedItemEventArgs<Hex> e)
        {
            // Example: with Team 2, a discovery reported with index 1 is ignored.
            if (e.Index != Team)
                return;
            // An empty list accepts any hex. Otherwise Contains compares hexes with their default
            // equality and walks the whole linked list.
            if (ValidHexes.Count > 0 && !ValidHexes.Contains(e.Value))
                return;
            OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("field", e.Value, "team", e.Index)));
        }

        public override string ToString()
        {
            return string.Format("Team {0} discovered one of {1} fields", Team, ValidHexes.Count);
        }
    }
}
