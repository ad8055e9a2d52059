using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Missions;
using UnityEngine;

namespace GalsaNia.BW.Game.Core.AI
{
    /// <summary>
    /// Gives each LocalAI team one PlayerAgent, keyed by team, and drives only the agent whose turn
    /// is running.
    /// </summary>
    public class AiManager
    {
        /// <summary>
        /// Reference to game.
        /// </summary>
        private GameInstance _game = null;

        /// <summary>
        /// Reference to game loop.
        /// </summary>
        private GameProcessor _processor = null;

        /// <summary>
        /// Handles input from the game instance.
        /// </summary>
        private GameEventFeed _eventFeed = null;

        /// <summary>
        /// A dictionary that stores each ai player by team.
        /// </summary>
        private Dictionary<int, PlayerAgent> _aiPlayers = new Dictionary<int, PlayerAgent>();

        /// <summary>
        /// The current player acting.
        /// </summary>
        private PlayerAgent _activeAiPlayer = null;

        /// <summary>
        /// Whether the AI automatically acts after game state updates.
        /// </summary>
        public bool AutoAct = true;

        /// <summary>
        /// Create a new ai manager.
        /// </summary>
        /// <param name="game"></param>
        public AiManager(GameInstance game)
        {
            _game = game;
            // The mission and processor end events both call Clear, so agents never outlive a
            // match.
            _game.Mission.MissionEnded += OnMissionEnded;
            _processor = _game.Processor;

            _processor.GameStopped += OnGameEnded;
            _processor.GameStarted += OnGameStarted;
            _processor.TurnStarted += OnTurnStarted;
            _processor.TurnEnded += OnTurnEnded;

            // The feed is enabled only in OnGameStarted, after agents exist for every AI team.
            _eventFeed = new GameEventFeed(_game, false);
            _eventFeed.Add(new UnitReceivedHandler(this));
            _eventFeed.Add(new WakeOnAttackHandler(this));
            _eventFeed.Add(new OutOfSightAttack(this));
        }

        private void OnMissionEnded(object sender, MissionEndEventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// Removes all ai.
        /// </summary>
        public void Clear()
        {
            _aiPlayers.Clear();
            _activeAiPlayer = null;
        }

        private void OnTurnStarted(object sender, GameProcessorEventArgs e)
        {
            if (e.Player.PlayerType == PlayerType.LocalAI)
            {
                // Relies on VerifyAiInitialized having made an agent for every LocalAI team at
                // game start; a missing team throws KeyNotFoundException here.
                _activeAiPlayer = _aiPlayers[e.Player.Team];
                _activeAiPlayer.StartTurn();
            }
        }

        private void OnTurnEnded(object sender, PlayerEventArgs e)
        {
            if (_activeAiPlayer != null)
            {
                // With no active agent, Act and Update do nothing until the next AI turn starts.
                _activeAiPlayer = null;
            }
        }

        private void OnGameStarted(object sender, EventArgs e)
        {
            // Agents and solo squads are built before the feed is enabled, so its handlers never
            // run before they exist.
            VerifyAiInitialized();
            _eventFeed.Enabled = true;
        }

        private void OnGameEnded(object sender, EventArgs e)
        {
            Clear();
        }

        /// <summary>
        /// If there are any AI players, create an agent and set default behaviors.
        /// </summary>
        private void VerifyAiInitialized()
        {
            // Reuses an agent already made for the team, so squads set up beforehand are kept.
            foreach (Player player in _processor.GetPlayers())
            {
                if (player.PlayerType == PlayerType.LocalAI)
                {
                    PlayerAgent playerAi = GetPlayerAgent(player.Team);
                    if (playerAi == null)
                    {
                        playerAi = CreatePlayerAgent(player.Team);
                    }

                    int soloSquadsCreated = 0;

                    // do this to avoid modifying the container we're iterating
                    var soloUnits = SquadlessUnitsOfTeam(player.Team).ToList();

                    foreach (Unit unit in soloUnits)
                    {
                        // Each leftover unit gets its own squad, e.g. team 2's third unit becomes
                        // "T2_Unbound2"; the counter restarts for each team.
                        Squad soloSquad = playerAi.CreateSquad("T" + player.Team + "_Unbound" + soloSquadsCreated++);
                        soloSquad.State = Squad.SquadState.Active;
                        EnlistUnit(playerAi, soloSquad, unit);
                    }
                }
            }
        }

        /// <summary>
        /// Get the units of the team that don't have a squad.
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        private IEnumerable<Unit> SquadlessUnitsOfTeam(int team)
        {
            // Lazy iterator that reads the squads, so callers that add units must copy it first.
            PlayerAgent playerAi = GetPlayerAgent(team);
            foreach (Unit unit in _game.Units.GetUnitsOfTeam(team))
            {
                UnitAgent unitAi = null;

                if (playerAi != null)
                {
                    foreach (Squad squad in playerAi.Squads)
                    {
                        unitAi = squad.Members.FirstOrDefault(ua => ua.Unit == unit);
                        if (unitAi != null)
                        {
                            break;
                        }
                    }
                }

                // Units with no known behavior are skipped and get no squad or agent.
                if (unitAi == null && BehaviorFactory.HasKnownBehavior(unit))
                {
                    yield return unit;
                }
            }
            yield break;
        }

        /// <summary>
        /// Create an ai player for a given team.
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        public PlayerAgent CreatePlayerAgent(int team)
        {
            PlayerPerspective perspective = new PlayerPerspective(_game, team);
            PlayerAgent playerAi = new PlayerAgent(perspective, _eventFeed);
            // Overwrites any agent already stored for this team.
            _aiPlayers[team] = playerAi;
            return playerAi;
        }

        /// <summary>
        /// Get the ai player of a given team.
        /// </summary>
        /// <param name="team"></param>
        /// <returns></returns>
        public PlayerAgent GetPlayerAgent(int team)
        {
            // Returns null, rather than throwing, for teams with no agent.
            return _aiPlayers.ContainsKey(team) ? _aiPlayers[team] : null;
        }

        /// <summary>
        /// Get the player agent that is active.
        /// </summary>
        public PlayerAgent ActivePlayerAgent
        {
            get { return _activeAiPlayer; }
        }

        /// <summary>
        /// Get all player agents.
        /// </summary>
        public IEnumerable<PlayerAgent> PlayerAgents
        {
            get { return _aiPlayers.Values; }
        }

        /// <summary>
        /// Enlist a unit into an ai player.
        /// </summary>
        /// <param name="player"></param>
        /// <param name="squad"></param>
        /// <param name="unitId"></param>
        public void EnlistUnit(PlayerAgent player, Squad squad, int unitId)
        {
            EnlistUnit(player, squad, _game.Units.GetUnit(unitId));
        }

        /// <summary>
        /// Enlist a unit into an ai player.
        /// </summary>
        /// <param name="playerAi"></param>
        /// <param name="squad"></param>
        /// <param name="unit"></param>
        public UnitAgent EnlistUnit(PlayerAgent playerAi, Squad squad, Unit unit)
        {
            UnitPerspective unitPerspective = new UnitPerspective(_game, unit, squad, playerAi);
            UnitAgent unitAi = new UnitAgent(unitPerspective);
            // The behavior is chosen from the unit and its squad before the agent joins the squad.
            unitAi.Behavior.Set(BehaviorFactory.CreateBehavior(unitPerspective, squad));
            squad.Add(unitAi);

            return unitAi;
        }

        /// <summary>
        /// Move a unit into a squad.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="squadName"></param>
        public void ChangeSquad(Unit unit, string squadName)
        {
            PlayerAgent playerAi = GetPlayerAgent(unit.Team);
            // Units of teams without an agent are ignored.
            if (playerAi != null)
            {
                UnitAgent unitAi = playerAi.GetUnitAgent(unit);
                if (unitAi != null)
                {
                    playerAi.ChangeSquad(unitAi, squadName);
                }
                else
                {
                    EnlistUnit(playerAi, playerAi.GetSquad(squadName), unit);
                }
            }
        }

        public void Act()
        {
            if (_activeAiPlayer != null)
                _activeAiPlayer.Act();
        }

        public void Update()
        {
            // act if no new actions have been issued since last tick
            if (AutoAct && _game.OrderDispatcher.IsEmpty)
                Act();
        }
    }
}
