/*
 * Mission target that tracks the ids of units matching an optional filter and counts a unit as
 * conquered when it changes to a team allied with the mission's team. Init subscribes to the unit
 * manager's add, remove, death and team-change events and builds the lists. Reset rebuilds them
 * and puts the mission back to Started. Deinit unsubscribes and drops the manager, so Init must
 * run again before the target works. Success is set only from the team-change handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.I18n;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Missions
{
    public class ConquerUnit : MissionTarget
    {
        #region private members
        private IList<int> _conquerable;
        private IList<int> _conquered;
        /// <summary>
        /// Zero requires every tracked unit to be conquered, a positive value that many; with 5
        /// matching units and a value of 3, the third conversion to an ally sets Success.
        /// </summary>
        private int _unitsToConquerZeroMeansAll;
        #endregion

        #region private members
        private IUnitFilter _unitFilter;
        #endregion

        #region constructors
        public ConquerUnit()
        {
            _conquerable = new List<int>();
            _conquered = new List<int>();
            IsWinningCondition = true;
        }
        #endregion
        #region public properties

        public IUnitFilter UnitFilter
        {
            get { return _unitFilter; }
            set { _unitFilter = value; }
        }


        #endregion

        #region public properties
        public int UnitsToConquerZeroMeansAll
        {
            get
            {
                return _unitsToConquerZeroMeansAll;
            }
            set
            {
                _unitsToConquerZeroMeansAll = value;
            }
        }

        public IList<int> Conquerable
        {
            get
            {
                return _conquerable;
            }
        }

        public IList<int> Conquered
        {
            get
            {
                return _conquered;
            }
        }
        #endregion

        public override void Init(GameProcessor processor, UnitManager units)
        {
            base.Init(processor, units);

            _unitManager.OnUnitChangedTeam += OnUnitManagerOnUnitChangedTeam;
            _unitManager.OnUnitAdded += OnUnitManagerOnUnitAdded;
            _unitManager.OnUnitDied += OnUnitDiedOrRemoved;
            _unitManager.OnUnitRemoved += OnUnitDiedOrRemoved;

            RefreshLists();
        }

        public override void Reset()
        {
            base.Reset();

            State = MissionState.Started;

            RefreshLists();
        }

        /// <summary>
        /// Every unit the manager returns is tracked when no filter is set, whatever its current
        /// team, and earlier conquests are forgotten.
        /// </summary>
        private void RefreshLists()
        {
            _conquerable = _unitManager.GetUnits()
                .Where(each => UnitFilter == null || UnitFilter.Match(each))
                .Select(each => each.Id)
                .ToList();
            _conquered = new List<int>(_conquerable.Count);
        }

        /// <summary>
        /// Dead or removed units leave both lists, so they no longer count toward either goal.
        /// </summary>
        private void OnUnitDiedOrRemoved(object sender, UnitEventArgs e)
        {
            if (Conquered.Contains(e.Unit.Id)) Conquered.Remove(e.Unit.Id);
            if (Conquerable.Contains(e.Unit.Id)) Conquerable.Remove(e.Unit.Id);
        }

        private void OnUnitManagerOnUnitAdded(object sender, UnitEventArgs unitEventArgs)
        {
            if (_unitFilter == null || _unitFilter.Match(unitEventArgs.Unit)) Conquerable.Add(unitEventArgs.Unit.Id);   
        }

        void OnUnitManagerOnUnitChangedTeam(object sender, UnitChangedEventArgs e)
        {
            // Only a still-conquerable unit moves between lists; a conquered unit that later
            // leaves the team stays in Conquered.
            if (Conquerable.Contains(e.Unit.Id) && e.Unit.IsAlly(Team))
            {
                Conquerable.Remove(e.Unit.Id);
                Conquered.Add(e.Unit.Id);
            }

            // Check runs after every team change, including changes of units this target doesn't
            // track.
            if (Check()) State = MissionState.Success;
        }

        private bool Check()
        {
            // Conquerable holds only units not yet conquered, so zero means done once it is empty:
            // with 4 tracked and 4 converted, Conquerable is empty and Check returns true.
            return _unitsToConquerZeroMeansAll == 0 ? !Conquerable.Any() : Conquered.Count >= _unitsToConquerZeroMeansAll;
        }

        public override void Deinit()
        {
            _unitManager.OnUnitChangedTeam -= OnUnitManagerOnUnitChangedTeam;
            _unitManager.OnUnitAdded -= OnUnitManagerOnUnitAdded;
            _unitManager.OnUnitDied -= OnUnitDiedOrRemoved;
            _unitManager.OnUnitRemoved -= OnUnitDiedOrRemoved;

            _unitManager = null;
        }

        public override string GetStatusText(Translator translator)
        {
            // target is filled with the count still to conquer, not the original total; the
            // fallback text uses the same two counts.
            if (!string.IsNullOrEmpty(TextToken)) {
                var replacements = new KeyValuePair<string, string>[]{
                    new KeyValuePair<string, string>("current", Conquered.Count().ToString()),
                    new KeyValuePair<string, string>("target", Conquerable.Count().ToString())
                };
                return base.GetStatusText(translator, replacements);
            } else
                return string.Format("Conquer {1} units! You currently have conquered {0}.", Conquered.Count(), Conquerable.Count());
        }
    }
}
