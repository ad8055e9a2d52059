using System;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using Map=GalsaNia.BW.Game.Core.Map;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.EventArguments;

namespace GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers
{
    /// <summary>
    /// Trigger runs if a unit matching the filter leaves one of the valid fields
    /// @version 1.0
    /// </summary>
    public class UnitLeftTriggerEvent : TriggerEvent
    {
        private IUnitFilter _unitFilter;
        private HashSet<Hex> _validHexes = new HashSet<Hex>();
        private Map _map;
        private int _distance;        

        /// <summary>
        /// Creates the trigger
        /// @version 1.0
        /// </summary>       
        public UnitLeftTriggerEvent()
        {
            Distance = 0;
        }

        /// <summary>
        /// Registers the trigger with the game
        /// @version 1.0
        /// </summary>
        public override void RegisterWithGame(GameInstance game)
        {
            _map = game.Map;
            _map.Trigger.Global.UnitLeft += OnUnitLeft;
        }

        /// <summary>
        /// Unregisters the trigger from the game
        /// @version 1.0
        /// </summary>
        public override void UnregisterFromGame()
        {
            if (_map == null) return;
            _map.Trigger.Global.UnitLeft -= OnUnitLeft;
            _map = null;
        }

        /// <summary>
        /// The method thats called as soon as the game fires the event
        /// @version 1.0
        /// </summary>
        private void OnUnitLeft(object sender, UnitFieldEventArgs e)
        {
            // An empty hex set matches any field. Otherwise a positive Distance matches within
            // that many hexes of any valid hex, and zero requires an exact hex.
            bool fieldCheck = true;
            if (_validHexes.Count > 0)
            {
                if (Distance > 0)
                {
                    fieldCheck = false;
                    foreach (Hex validField in _validHexes)
                    {
                        if (validField.Distance(e.Field) <= Distance)
                            fieldCheck = true;
                    }
                }
                else
                    fieldCheck = _validHexes.Contains(e.Field);
            }
            
            // A null filter accepts every unit.
            bool unitCheck = (_unitFilter != null && _unitFilter.Match(e.Unit)) || (_unitFilter == null);
            
            if (unitCheck && fieldCheck)
                OnTriggered(new ItemEventArgs<IEventContext>(new EventContext("unit", e.Unit, "field", e.Field)));
        }

        /// <summary>
        /// Gets or sets the unit filter that the unit has to satisfy to trigger the condition.
        /// @version 1.0
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public IUnitFilter UnitFilter
        {
            get { return _unitFilter; }
            set { _unitFilter = value; }
        }
        
        /// <summary>
        /// The Hexes that the unit should leave to fire the trigger.
        /// </summary>
        public IEnumerable<Hex> ValidHexes { get { return _validHexes ?? (_validHexes = new HashSet<Hex>()); } set { _validHexes = new HashSet<Hex>(value); _validHexes.TrimExcess(); } }

        /// <summary>
        /// Description of the event
        /// @version 1.0
        /// </summary>
        public override string ToString()
        {
            return string.Format("Unit matching {0} left one of {1}", _unitFilter, _validHexes.Aggregate(string.Empty, (soFar, each) => string.Format("{0}{1}", soFar, each)));
        }

        public int Distance
        {
            get { return _distance; }
            set { _distance = value; }
        }
    }
}
