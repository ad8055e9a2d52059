/*
 * Fires a trigger each time the game's unit manager reports that a unit died, limited to units an
 * optional filter matches. RegisterWithGame subscribes and keeps the unit manager so
 * UnregisterFromGame can detach the same handler. Each matching death calls OnTriggered with the
 * dead unit and the death source.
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
    /// A trigger event for when moving units die.
    /// </summary>
    public class UnitDiedTriggerEvent : TriggerEvent
    {
        private IUnitFilter _unitFilter;
        private UnitManager _units;

        /// <inheritdoc />
        public override void RegisterWithGame(GameInstance game)
        {
            _units = game.Units;
            _units.OnUnitDied += OnUnitDied;
        }

        /// <inheritdoc />
        public override void UnregisterFromGame()
        {
            // Returns at once if there was no registration; clearing _units afterwards makes a
            // repeated unregister do nothing.
            if (_units == null)
                return;
            _units.OnUnitDied -= OnUnitDied;
            _units = null;
        }

        void OnUnitDied(object sender, Units.UnitEventArgs.DieEventArgs e)
        {
            // A null filter lets every death through; otherwise only units the filter matches
            // trigger.
            if (_unitFilter != null && _unitFilter.Match(e.Unit) || _unitFilter == null)
            {
                // The context carries the dead unit under "unit" and the source from the die event
                // under "source".
                OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("unit", e.Unit, "source", e.Source)));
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
            return string.Format("Unit matching {0} died", _unitFilter);
        }
    }
}
