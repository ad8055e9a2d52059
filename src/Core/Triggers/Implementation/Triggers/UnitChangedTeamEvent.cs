/*
 * Fires a trigger each time the game's unit manager reports that a unit changed team, limited to
 * units an optional filter matches. RegisterWithGame subscribes and keeps the unit manager so
 * UnregisterFromGame can detach the same handler later. Each matching change calls OnTriggered
 * with a context that holds the unit under the key "unit".
 */
using System.ComponentModel;
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// A trigger event for when moving units change team.
    /// </summary>
    public class UnitChangedTeamEvent : TriggerEvent
    {
        private IUnitFilter _unitFilter;
        private UnitManager _units;

        /// <inheritdoc />
        public override void RegisterWithGame(GameInstance game)
        {
            _units = game.Units;
            _units.OnUnitChangedTeam += OnUnitChangedTeam;
        }

        /// <inheritdoc />
        public override void UnregisterFromGame()
        {
            // Returns at once if there was no registration; clearing _units afterwards makes a
            // second unregister do nothing.
            if (_units == null)
                return;
            _units.OnUnitChangedTeam -= OnUnitChangedTeam;
            _units = null;
        }

        void OnUnitChangedTeam(object sender, Units.UnitEventArgs.UnitChangedEventArgs e)
        {
            // With a null filter every unit triggers; otherwise only units the filter matches do.
            if (_unitFilter != null && _unitFilter.Match(e.Unit) || _unitFilter == null)
            {
                OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("unit", e.Unit)));
            }
        }

        /// <summary>
        /// Gets or sets the filter used by this event.
        /// </summary>
        [Browsable(false)]
        public IUnitFilter UnitFilter
        {
            get { return _unitFilter; }
            set { _unitFilter = value; }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // string.Format writes a null filter as empty text, giving "Unit matching  changed
            // team".
            return string.Format("Unit matching {0} changed team", _unitFilter);
        }
    }
}
