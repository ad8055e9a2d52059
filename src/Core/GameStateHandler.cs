using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// Moves the application between the menu, custom scenes and a running game. A start loads the
    /// map into the one GameInstance and adds its players; then, as the engine loads the game
    /// scene (here the host builds the scene's objects), the processor starts once every game
    /// component has initialized. A mission's end leaves the game on the next frame.
    /// </summary>
    public class GameStateHandler : UnityEngine.MonoBehaviour, IApplicationStateHandler
    {
        private const string MenuState = "Menu";
        private const string GameState = "Game";

        private GameApplication _app;
        private bool _loading;
        private float _progress = 1f;
        private string _state = MenuState;
        private bool _leaveRequested;
        private IGraphSerializer _startedState;
        private List<Player> _startedPlayers;
        private uint? _seed;

        public UnityEngine.Texture Background { get; set; }
        public UnityEngine.Texture ProgressBarBack { get; set; }
        public UnityEngine.Texture TipBackground { get; set; }
        public UnityEngine.Texture ProgressBar { get; set; }

        public bool Loading { get { return _loading; } }

        public float Progress { get { return _progress; } }

        public SceneStartupInfo StartupInfo { get; set; }
        public int CampaignId { get; set; }
        public int CampaignNodeId { get; set; }
        public Guid MapGuid { get; set; }

        public string CurrentState { get { return _state; } }

        public void SetApplication(GameApplication app)
        {
            _app = app;
            _app.Game.Mission.MissionEnded += Mission_MissionEnded;
            // Achievements unlock from the events of the games this handler runs; its handlers
            // keep it alive.
            new GalsaNia.BW.Game.Core.Achievements.AchievementUnlockManager(_app.Achievements, _app);
        }

        public void LeaveCustomScene()
        {
            _state = MenuState;
        }

        public void LeaveGame()
        {
            _leaveRequested = false;
            if (_state != GameState)
                return;
            Logger.Log("Leaving the game in round " + _app.Game.Processor.CurrentRound, LogLevel.Log);
            _app.Input.StopInputMode();
            _app.Game.Processor.Stop();
            _state = MenuState;
            CampaignId = 0;
            CampaignNodeId = 0;
            MapGuid = Guid.Empty;
        }

        public void LoadCustomScene(string sceneName)
        {
            _state = sceneName;
        }

        // gameState is a save game's "savegame" node; the players come from its processor.
        public void LoadGame(IGraphSerializer gameState, int campaignId, int campaignNodeId, Guid mapGuid)
        {
            Enter(gameState.GetChildNode("map"), null, campaignId, campaignNodeId, mapGuid);
        }

        public void LoadOnlineGame(IGraphSerializer gameState)
        {
            LoadGame(gameState, 0, 0, Guid.Empty);
        }

        // A game loaded from a save restarts from its map's data, which comes with a later frame.
        public void RestartGame()
        {
            if (_startedPlayers == null && MapGuid == Guid.Empty)
            {
                Logger.Log("Only a started game or a map's save can be restarted", LogLevel.Warning);
                return;
            }
            var players = (_startedPlayers ?? _app.Game.Processor.GetPlayers()).Select(player => new Player(player.Team, player.PlayerType)
            {
                Name = player.Name,
                Color = player.Color,
                AlliedTeams = player.AlliedTeams
            }).ToList();
            if (_startedPlayers != null)
                StartGame(_startedState, players, CampaignId, CampaignNodeId, MapGuid);
            else
                _app.MapRepository.GetMapDataByGuid(MapGuid, data => StartGame(data.Data, players, CampaignId, CampaignNodeId, MapGuid));
        }

        // gameState is the map document's root element.
        public void StartGame(IGraphSerializer gameState, IEnumerable<Player> players, int campaignId, int campaignNodeId, Guid mapGuid)
        {
            Enter(gameState, players.ToList(), campaignId, campaignNodeId, mapGuid);
        }

        public void StartOnlineGame(IGraphSerializer gameState, IEnumerable<Player> players, uint seed)
        {
            StartGame(gameState, players, 0, 0, Guid.Empty);
            _seed = seed;
        }

        // What loading the game scene starts: the running game (if any) stops, and the map waits
        // for the scene.
        private void Enter(IGraphSerializer map, List<Player> players, int campaignId, int campaignNodeId, Guid mapGuid)
        {
            if (_state == GameState)
                LeaveGame();
            _startedState = map;
            _startedPlayers = players;
            _seed = null;
            _state = "Loading";
            _loading = true;
            _progress = 0f;
            CampaignId = campaignId;
            CampaignNodeId = campaignNodeId;
            MapGuid = mapGuid;
        }

        // Once no game component of the scene waits for its initialization, the map loads (the
        // players known before, so the units it places have their owners) and the game starts.
        private void StartWhenLoaded()
        {
            int pending = _app.Components.Pending.Count();
            _progress = 0.5f / (1 + pending);
            if (pending > 0)
                return;
            var processor = _app.Game.Processor;
            // A save's players are read from its processor before its units load, as a start's are.
            var players = (IEnumerable<Player>)_startedPlayers ?? GameProcessor.LoadPlayers(_startedState.GetChildNode("state/processor"));
            if (players != null)
            {
                processor.ClearPlayers();
                foreach (Player player in players)
                    processor.AddPlayer(player);
            }
            _app.Game.Load(_startedState);
            var helpNode = _startedState.GetChildNode("help");
            if (helpNode != null)
                _app.HelpManager.LoadMap(helpNode);
            var random = _app.Game.Random as RandomGenerator;
            if (_seed.HasValue && random != null)
                random.Reseed(_seed.Value);
            _loading = false;
            _progress = 1f;
            _state = GameState;
            if (_startedPlayers != null)
            {
                Logger.Log("Starting the game with players " + string.Join(", ",
                    _startedPlayers.Select(player => player.Team + ":" + player.PlayerType)), LogLevel.Log);
                processor.Start();
            }
            else
            {
                processor.StartAfterLoad();
            }
            // An entered online game syncs from the loaded state on.
            if (_app.Multiplayer.IsOnlineGameRunning)
                _app.Multiplayer.CurrentOnlineGame.Start();
        }

        private void Mission_MissionEnded(object sender, MissionEndEventArgs e)
        {
            var winners = _app.Game.Processor.GetPlayers().Where(player => e.MissionEnd.IsTeamVictorious(player.Team)).ToList();
            Logger.Log("Mission ended; winner: " + (winners.Any()
                ? string.Join(", ", winners.Select(player => "team " + player.Team + " (" + player.PlayerType + ")"))
                : "none"), LogLevel.Log);
            if (CampaignId != 0 && winners.Any(player => player.PlayerType == PlayerType.LocalHuman))
                _app.CampaignManager.CompleteNode(CampaignId, CampaignNodeId);
            _leaveRequested = true;
        }

        public void Update()
        {
            if (_loading)
                StartWhenLoaded();
            if (_leaveRequested)
                LeaveGame();
        }
    }
}
