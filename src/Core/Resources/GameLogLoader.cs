/*
 * Reads and writes a game log as a tree of "round" nodes. Each round node carries its round number
 * and overall might, plus one "teamState" child per team with that team's building, unit and might
 * counters. LoadMap resets the log, rebuilds every round into a list and hands the whole list to
 * the log in a single Load call. SaveMap walks the log's finished rounds and then its current
 * round, writing one node per entry.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Resources
{
    class GameLogLoader : IMapLoader
    {
        private readonly GameLog _log;

        public GameLogLoader(GameLog log)
        {
            _log = log;
        }

        public void LoadMap(IGraphSerializer element)
        {
            _log.Reset();
            var rounds = new List<RoundLog>();
            foreach (var roundNode in element.GetChildNodes("round"))
            {
                var roundLog = new RoundLog();
                // A missing attribute reads as 0, here and for every team counter below.
                roundLog.Round = roundNode.GetAttribute("round", 0);
                roundLog.OverallMight = roundNode.GetAttribute("overallMight", 0);
                foreach (var teamStateNode in roundNode.GetChildNodes("teamState"))
                {
                    var teamState = new TeamState();
                    teamState.BuildingsConquered = teamStateNode.GetAttribute("buildingsConquered", 0);
                    // Attribute names, including the capitalised BuildingsDestroyed and
                    // BuildingsLost, must match SaveMap exactly for a saved log to load back.
                    teamState.BuildingsDestroyed = teamStateNode.GetAttribute("BuildingsDestroyed", 0);
                    teamState.BuildingsLost = teamStateNode.GetAttribute("BuildingsLost", 0);
                    teamState.Might = teamStateNode.GetAttribute("might", 0);
                    teamState.UnitCount = teamStateNode.GetAttribute("unitCount", 0);
                    teamState.UnitsDestroyed = teamStateNode.GetAttribute("unitsDestroyed", 0);
                    teamState.UnitsLost = teamStateNode.GetAttribute("unitsLost", 0);
                    int team = teamStateNode.GetAttribute("team", 0);
                    // Keyed by team number: a repeated team overwrites the earlier entry, and a
                    // missing team attribute lands on team 0.
                    roundLog.TeamStates[team] = teamState;
                }
                rounds.Add(roundLog);
            }
            _log.Load(rounds);
        }

        public void SaveMap(IGraphSerializer element)
        {
            // The current round is written after the finished ones as an ordinary round node, so
            // after a save and load it is among the rounds passed to Load.
            foreach (var roundLog in _log.Rounds.Concat(new[] { _log.Current }))
            {
                var roundNode = element.CreateChildNode("round");
                roundNode.SetAttribute("round", roundLog.Round);
                roundNode.SetAttribute("overallMight", roundLog.OverallMight);
                foreach (var teamStatePair in roundLog.TeamStates)
                {
                    var teamStateNode = roundNode.CreateChildNode("teamState");
                    teamStateNode.SetAttribute("team", teamStatePair.Key);
                    var teamState = teamStatePair.Value;
                    teamStateNode.SetAttribute("buildingsConquered", teamState.BuildingsConquered);
                    teamStateNode.SetAttribute("BuildingsDestroyed", teamState.BuildingsDestroyed);
                    teamStateNode.SetAttribute("BuildingsLost", teamState.BuildingsLost);
                    teamStateNode.SetAttribute("might", teamState.Might);
                    teamStateNode.SetAttribute("unitCount", teamState.UnitCount);
                    teamStateNode.SetAttribute("unitsDestroyed", teamState.UnitsDestroyed);
                    teamStateNode.SetAttribute("unitsLost", teamState.UnitsLost);
                }
            }
        }
    }
}
