/*
 * Watches unit removals and fires when a removed unit passes the filter and the manager's unit
 * list, as read during that removal event, holds no other match. The removed unit is passed as
 * "unit". RegisterWithGame has to run before any removal arrives, because the handler reads the
 * stored manager. UnregisterFromGame detaches from that same manager and clears it, and does
 * nothing if registration never happened.
 */
using System.Linq;
using GalsaNia.BW.Game.Core.EventArguments;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Fires when the last unit matching the filter dies or leaves the game.
    /// </summary>
    public class AllDestroyedTriggerEvent : TriggerEvent
    {
        /// <summary>
        /// Null means no filter; Matches then accepts every unit.
        /// </summary>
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
            // A dying unit is removed after OnUnitDied, so removal is where it is gone.
            _units.OnUnitRemoved += OnUnitRemoved;
        }

        public override void UnregisterFromGame()
        {
            if (_units == null)
                return;
            _units.OnUnitRemoved -= OnUnitRemoved;
            _units = null;
        }

        private void OnUnitRemoved(object sender, Units.UnitEventArgs.UnitEventArgs e)
        {
            // Removing a unit that doesn't match never fires, even when no matching unit remains.
            if (!Matches(e.Unit))
                return;
            // The whole unit list is scanned on each matching removal, so the cost grows with the
            // number of units.
            if (!_units.GetUnits().Any(Matches))
                OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("unit", e.Unit)));
        }

        private bool Matches(Unit unit)
        {
            return _unitFilter == null || _unitFilter.Match(unit);
        }

        public override string ToString()
        {
            return string.Format("No unit matching {0} left", _unitFilter);
        }
    }
}
