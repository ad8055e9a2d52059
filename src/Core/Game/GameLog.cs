/*
 * Collects per-round statistics. Unit deaths and team changes add counts to the current round's
 * team states. When the processor ends a round, that round is stamped with its number, filled with
 * each player's might and on-map unit count, and appended to Rounds. Load and Reset replace both
 * the finished rounds and the current one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;

namespace GalsaNia.BW.Game.Core.Game
{
    /// <summary>
    /// One RoundLog per round played, in order, written when the round ends: each player's might,
    /// units, and the units and buildings lost, destroyed and conquered during the round.
    /// </summary>
    public class GameLog
    {
        public List<RoundLog> Rounds { get; set; }

        private readonly GameInstance _game;
        private RoundLog _current;

        public GameLog(GameInstance game)
        {
            _game = game;
            Rounds = new List<RoundLog>();
            _current = new RoundLog();
            game.Processor.RoundEnded += OnRoundEnded;
            game.Units.OnUnitDied += OnUnitDied;
            game.Units.OnUnitChangedTeam += OnUnitChangedTeam;
        }

        /// <summary>
        /// The round in progress, saved with the finished ones; it has no number until it ends.
        /// </summary>
        public RoundLog Current { get { return _current; } }

        public void Load(List<RoundLog> rounds)
        {
            // The unfinished round is saved with Round 0, so Load splits it out from the finished
            // rounds.
            Rounds = rounds.Where(round => round.Round != 0).ToList();
            // If no round 0 was saved, counting starts from an empty round.
            _current = rounds.FirstOrDefault(round => round.Round == 0) ?? new RoundLog();
        }

        public void Reset()
        {
            Rounds = new List<RoundLog>();
            _current = new RoundLog();
        }

        /// <summary>
        /// A team's entry is created on its first event, so teams with no events have no entry
        /// until the round ends.
        /// </summary>
        private TeamState GetState(int team)
        {
            TeamState state;
            if (!_current.TeamStates.TryGetValue(team, out state))
            {
                state = new TeamState();
                _current.TeamStates[team] = state;
            }
            return state;
        }

        private static bool IsBuilding(Unit unit)
        {
            return unit.Template != null && unit.Template.Category == "Buildings";
        }

        private void OnUnitDied(object sender, DieEventArgs e)
        {
            bool building = IsBuilding(e.Unit);
            if (building)
                GetState(e.Unit.Team).BuildingsLost++;
            else
                GetState(e.Unit.Team).UnitsLost++;
            // A death without a source counts only as a loss.
            if (e.Source == null)
                return;
            if (building)
                GetState(e.Source.GetTeam()).BuildingsDestroyed++;
            else
                GetState(e.Source.GetTeam()).UnitsDestroyed++;
        }

        private void OnUnitChangedTeam(object sender, UnitChangedEventArgs e)
        {
            // Team changes are recorded only for buildings; other units changing team leave no
            // trace.
            if (!IsBuilding(e.Unit))
                return;
            // The unit's Team as it stands when the event fires gets the conquest, and OldTeam
            // takes the loss.
            GetState(e.Unit.Team).BuildingsConquered++;
            GetState(e.OldTeam).BuildingsLost++;
        }

        private void OnRoundEnded(object sender, EventArgs e)
        {
            // The fresh round is in place before the finished one is stamped and appended.
            RoundLog round = _current;
            _current = new RoundLog();
            round.Round = _game.Processor.CurrentRound;
            // Only the teams of current players get might and unit counts; any other team keeps 0
            // for both.
            foreach (Player player in _game.Processor.GetPlayers())
            {
                TeamState state;
                if (!round.TeamStates.TryGetValue(player.Team, out state))
                {
                    state = new TeamState();
                    round.TeamStates[player.Team] = state;
                }
                state.Might = _game.Units.GetTeamMight(player.Team);
                // Units off the map are not counted.
                state.UnitCount = _game.Units.GetUnitsOfTeam(player.Team).Count(unit => unit.Placement.IsOnMap);
            }
            // For example, mights of 40 and 25 give an OverallMight of 65.
            round.OverallMight = round.TeamStates.Values.Sum(state => state.Might);
            Rounds.Add(round);
        }
    }
}
