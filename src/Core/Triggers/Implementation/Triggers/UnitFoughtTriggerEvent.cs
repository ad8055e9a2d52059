/*
 * Subscribes to the unit manager's fight event and fires for each report whose unit passes the
 * filter, passing that unit as "unit". A null filter lets every fight through. Unregistering
 * detaches from the stored manager and clears it, and does nothing if registration never happened.
 */
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Fires when a unit matching the filter takes part in a fight.
    /// </summary>
    public class UnitFoughtTriggerEvent : TriggerEvent
    {
        private IUnitFilter _unitFilter;
        private UnitManager _units;

        public IUnitFilter UnitFilter
        {
            get { return _unitFilter; }
            set { _unitFilter = value; }
        }

        public override void RegisterWithGame(GameInstance game)
        {
            _units = game.Units;
            _units.OnUnitFought += OnUnitFought;
        }

        public override void UnregisterFromGame()
        {
            if (_units == null)
                return;
            _units.OnUnitFought -= OnUnitFought;
            _units = null;
        }

        private void OnUnitFought(object sender, Units.UnitEventArgs.UnitEventArgs e)
        {
            // Each fight report is checked and fired on its own. Nothing here suppresses repeated
            // reports for the same unit.
            if (_unitFilter == null || _unitFilter.Match(e.Unit))
                OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("unit", e.Unit)));
        }

        public override string ToString()
        {
            return string.Format("Unit matching {0} fought", _unitFilter);
        }
    }
}
