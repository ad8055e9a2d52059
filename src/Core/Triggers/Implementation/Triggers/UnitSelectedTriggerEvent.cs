/*
 * Subscribes to the unit manager's selection event and fires when a selected unit passes the
 * filter, passing that unit as "unit". A null filter accepts any unit. The manager is stored at
 * registration so that unregistering removes the handler from it. Unregistering is a no-op if
 * registration never happened.
 */
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Fires when a unit matching the filter is selected; clearing the selection does not count.
    /// </summary>
    public class UnitSelectedTriggerEvent : TriggerEvent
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
            _units.OnUnitSelected += OnUnitSelected;
        }

        public override void UnregisterFromGame()
        {
            if (_units == null)
                return;
            _units.OnUnitSelected -= OnUnitSelected;
            _units = null;
        }

        private void OnUnitSelected(object sender, Units.UnitEventArgs.UnitEventArgs e)
        {
            // A selection event that carries no unit is dropped before filtering, so the filter
            // never receives null here.
            if (e.Unit == null)
                return;
            if (_unitFilter == null || _unitFilter.Match(e.Unit))
                OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("unit", e.Unit)));
        }

        public override string ToString()
        {
            return string.Format("Unit matching {0} selected", _unitFilter);
        }
    }
}
