/*
 * Mission target reached once enough units are held: it counts units that pass UnitFilter, or
 * every unit when the filter is null, and are allied to Team, then compares the count with
 * UnitsToHold. Init takes a starting count and subscribes to the unit manager's added, died,
 * removed and team-change events. Each event recounts, fires the changed event when the count
 * moved, and sets Success once the target is met. Deinit unsubscribes and clears the manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.I18n;
using GalsaNia.BW.Game.Core.Units.Filter;

namespace GalsaNia.BW.Game.Core.Missions
{
    public class HoldUnit : MissionTarget
    {
        private int _unitsToHold;
        private int _currentCount;
        public HoldUnit()
        {
        }

        public IUnitFilter UnitFilter
        {
            get;
            set;
        }

        public int UnitsToHold
        {
            get { return _unitsToHold; }
            set { _unitsToHold = value; }
        }

        public override void Init(Game.GameProcessor processor, Units.UnitManager units)
        {
            base.Init(processor, units);
            // Taking a starting count here means the first event fires the changed event only if
            // the count really moved.
            _currentCount = GetCount();
            _unitManager.OnUnitChangedTeam += new EventHandler<Units.UnitEventArgs.UnitChangedEventArgs>(OnUnitManagerOnUnitChangedTeam);
            _unitManager.OnUnitAdded += new EventHandler<Units.UnitEventArgs.UnitEventArgs>(OnUnitManagerOnUnitAdded);
            _unitManager.OnUnitDied += new EventHandler<Units.UnitEventArgs.DieEventArgs>(OnUnitDiedOrRemoved);
            _unitManager.OnUnitRemoved += new EventHandler<Units.UnitEventArgs.UnitEventArgs>(OnUnitDiedOrRemoved);
        }

        /// <summary>
        /// Handles both died and removed events; it can take DieEventArgs because the handler
        /// accepts the base UnitEventArgs.
        /// </summary>
        void OnUnitDiedOrRemoved(object sender, Units.UnitEventArgs.UnitEventArgs e)
        {
            if (Check())
                State = MissionState.Success;
        }

        void OnUnitManagerOnUnitAdded(object sender, Units.UnitEventArgs.UnitEventArgs unitEventArgs)
        {
            if (Check())
                State = MissionState.Success;
        }

        void OnUnitManagerOnUnitChangedTeam(object sender, Units.UnitEventArgs.UnitChangedEventArgs e)
        {
            if (Check())
                State = MissionState.Success;
        }

        /// <summary>
        /// A null UnitFilter counts every unit allied to Team.
        /// </summary>
        private int GetCount()
        {
            return _unitManager.GetUnits().Where(each => UnitFilter == null || UnitFilter.Match(each))
                                          .Where(each=>each.IsAlly(Team))
                                          .Count();
        }

        /// <summary>
        /// Stores the new count and reports whether the target is met; for example with UnitsToHold
        /// 3, a count moving from 2 to 3 fires the changed event and returns true. The handlers
        /// only ever set Success, so falling below the target later leaves State as it is.
        /// </summary>
        private bool Check()
        {
            int prevCount = _currentCount;
            _currentCount = GetCount();
            if(_currentCount != prevCount)
                FireChangedEvent();
            return _currentCount >= UnitsToHold;
        }

        /// <summary>
        /// Removing new delegate instances works because delegate equality compares target and
        /// method; clearing the manager means Init must run again before further use.
        /// </summary>
        public override void Deinit()
        {
            _unitManager.OnUnitChangedTeam -= new EventHandler<Units.UnitEventArgs.UnitChangedEventArgs>(OnUnitManagerOnUnitChangedTeam);
            _unitManager.OnUnitAdded -= new EventHandler<Units.UnitEventArgs.UnitEventArgs>(OnUnitManagerOnUnitAdded);
            _unitManager.OnUnitDied -= new EventHandler<Units.UnitEventArgs.DieEventArgs>(OnUnitDiedOrRemoved);
            _unitManager.OnUnitRemoved -= new EventHandler<Units.UnitEventArgs.UnitEventArgs>(OnUnitDiedOrRemoved);
            _unitManager = null;
        }

        /// <summary>
        /// With a text token, the current count and target are substituted into the translation;
        /// otherwise an English fallback is formatted, where {1} is the target and {0} the current
        /// count.
        /// </summary>
        public override string GetStatusText(Translator translator)
        {
            if (!string.IsNullOrEmpty(TextToken))
            {
                var replacements = new[]
                                       {
                                           new KeyValuePair<string, string>("current", GetCount().ToString()),
                                           new KeyValuePair<string, string>("target", UnitsToHold.ToString())
                                       };
                return GetStatusText(translator, replacements);
            }
            return string.Format("Control {1} units! You currently control {0}.", GetCount(), UnitsToHold);
        }
    }
}
