/*
 * Mission target that succeeds when the might of the teams allied with its team reaches a fraction
 * of the total might of all player teams. Init hooks the unit manager's add, remove and
 * team-change events and checks once right away. Deinit unhooks those events and drops both
 * references, so Init must run again before any further check.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.Missions
{
    /// <summary>
    /// Reached once the team and its allies hold at least Threshold (0..1) of all might on the
    /// map; checked whenever units are added, die, leave or change team.
    /// </summary>
    public class MightThreshold : MissionTarget
    {
        public double Threshold { get; set; }

        public override void Init(GameProcessor processor, UnitManager units)
        {
            base.Init(processor, units);
            _unitManager.OnUnitAdded += OnUnitsChanged;
            _unitManager.OnUnitRemoved += OnUnitsChanged;
            _unitManager.OnUnitChangedTeam += OnUnitsChanged;
            Check();
        }

        public override void Deinit()
        {
            _unitManager.OnUnitAdded -= OnUnitsChanged;
            _unitManager.OnUnitRemoved -= OnUnitsChanged;
            _unitManager.OnUnitChangedTeam -= OnUnitsChanged;
            _unitManager = null;
            _processor = null;
        }

        private void OnUnitsChanged(object sender, EventArgs e)
        {
            Check();
        }

        private void Check()
        {
            // Once fulfilled, the target stays fulfilled; a later drop in might does not undo it.
            if (Fullfilled)
                return;
            // Teams come from the players with duplicates removed, so two players on one team
            // count that team's might once.
            var teams = _processor.GetPlayers().Select(player => player.Team).Distinct().ToList();
            int total = teams.Sum(team => _unitManager.GetTeamMight(team));
            // Which teams count as allied is decided by AreAllies; for example, 30 allied might
            // out of 120 gives 0.25, which meets a Threshold of 0.25.
            int allied = teams.Where(team => _processor.AreAllies(team, Team)).Sum(team => _unitManager.GetTeamMight(team));
            // A total of 0 never succeeds, and that check also keeps the division from running on
            // zero.
            if (total > 0 && (double)allied / total >= Threshold)
                State = MissionState.Success;
        }

        public override string GetStatusText(I18n.Translator translator)
        {
            if (!string.IsNullOrEmpty(TextToken))
                return base.GetStatusText(translator);
            // P0 formats Threshold as a percentage with no decimals, so 0.75 reads as 75 percent.
            return string.Format("Hold {0:P0} of the might on the map!", Threshold);
        }
    }
}
