/*
 * Fires a trigger when a unit enters a field while it lies within Distance of at least one other
 * unit. RegisterWithGame subscribes to the map's global UnitEntered event and keeps the unit
 * manager. UnregisterFromGame removes that subscription and clears both references. A null filter
 * on either side matches every unit. The raised context carries the moving unit under "unit" and
 * the entered field under "field".
 */
using System.Linq;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core.EventArguments;
using System.ComponentModel;


namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    public class UnitProximityTriggerEvent : TriggerEvent
    {
        private Units.Filter.IUnitFilter _triggeringUnitFilter, _targetUnitFilter;
        private Map _map;
        private int _distance;
        private Units.UnitManager _units;


      
        public UnitProximityTriggerEvent()
        {
            // By default a target must be at distance 0 to count.
            Distance = 0;
        }

        public override void RegisterWithGame(Game.GameInstance game)
        {
            _map = game.Map;
            _map.Trigger.Global.UnitEntered+=OnUnitEnetered;
            _units = game.Units;
            
        }

        public override void UnregisterFromGame()
        {
            // The null check lets UnregisterFromGame run without a prior registration, or a second
            // time.
            if (_map != null)
            {
                _map.Trigger.Global.UnitEntered -= OnUnitEnetered;
                _map = null;

            }
            _units = null;
        }

        private void OnUnitEnetered(object sender, UnitFieldEventArgs e)
        {
            // With no triggering filter any entering unit qualifies; otherwise only units the
            // filter matches do.
            bool isTriggeringUnit = _triggeringUnitFilter != null && _triggeringUnitFilter.Match(e.Unit) || _triggeringUnitFilter == null;
            if (!isTriggeringUnit)
                return;

            bool satisfyProximity = false;
            // The target scan skips the moving unit itself, whose distance to its own
            // position is normally 0.
            foreach (Units.Unit target in _units.GetUnits().Where(each=> each != e.Unit && (_targetUnitFilter == null || _targetUnitFilter.Match(each))))
            {
                // Distance is measured from each target's placement to the entering unit's new
                // position; with Distance 2, a target at 2 counts and one at 3 does not.
                int dist=target.Placement.GetDistance(e.Unit.Placement.Position);
                // One target in range is enough, and later targets cannot clear the flag again.
                if (dist <= Distance)
                    satisfyProximity = true;
            }

            if (isTriggeringUnit && satisfyProximity)
                OnTriggered(new ItemEventArgs<IEventContext>(new EventContext(
                    "unit", e.Unit, "field",e.Field)));

        }
       

        [Browsable(false)]
        public Units.Filter.IUnitFilter TriggeringUnitFilter
        {
            get
            {
                return _triggeringUnitFilter;
            }
            set
            {
                _triggeringUnitFilter = value;
            }
        }
        
         [Browsable(false)]
        public Units.Filter.IUnitFilter TargetUnitFilter
        {
            get
            {
                return _targetUnitFilter;
            }
            set
            {
                _targetUnitFilter = value;
            }
        }

        public override string ToString()
        {
            // Null filters format as empty text in this description.
            return string.Format("Unit matching {0} approaches unit matching {1}",
                _triggeringUnitFilter, _targetUnitFilter);
        }

        public int Distance
        {
            get
            {
                return _distance;
            }
            set
            {
                _distance = value;
            }
        }
    }
}
