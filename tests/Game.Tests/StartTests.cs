/*
 * Holds StartedApp, which boots the real application once per run from the shipped Assets folder
 * and drives it frame by frame, and tests of what that start loads and how the demo map plays.
 * StartedApp.Get builds the application on the first call and makes it the current instance again
 * on each later call. StartMap, WhileLoading and RunUntilIdle wait by running a bounded number of
 * frames; EndTurn only injects orders. The tests start a map, act through input or injected
 * orders, run frames until the effect shows, and then leave the game or let the mission end, so
 * the next test starts from the menu.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Input;
using GalsaNia.BW.Game.Core.Input.Touch;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;
using Xunit;

// The game keeps one application in a static field, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace GalsaNia.BW.Game.Tests
{
    // The application as the host starts it: a Starter object on the shipped data, run frame by
    // frame until its Init has run. Starter keeps its application in a static field, so it starts
    // once per test run.
    public static class StartedApp
    {
        /// <summary>
        /// The one application built per run, reused by every test.
        /// </summary>
        private static GameApplication _app;
        /// <summary>
        /// The client version read just after the start, kept because other tests set their own
        /// later.
        /// </summary>
        public static string Version;

        /// <summary>
        /// CallerFilePath supplies this source file's path at compile time; the Assets folder is
        /// found two levels above its folder.
        /// </summary>
        public static GameApplication Get([System.Runtime.CompilerServices.CallerFilePath] string here = "")
        {
            // Locking on the type keeps two callers from both building the application.
            lock (typeof(GameApplication))
            {
                if (_app == null)
                {
                    // Persistent data goes to a fresh temporary folder, so profiles and saves from
                    // earlier runs are never read.
                    Application.dataPath = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "Assets"));
                    Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "start-tests-" + Guid.NewGuid());
                    // Another test's application may be the current one: wait for the Starter's own.
                    GameApplication.Instance = null;
                    new GameObject("Starter").AddComponent<Starter>();
                    // Up to 10 frames until the Starter has set Instance and given it a
                    // StateHandler.
                    for (int i = 0; i < 10 && (GameApplication.Instance == null || GameApplication.Instance.StateHandler == null); i++)
                        Engine.RunFrame(1 / 60f);
                    _app = GameApplication.Instance;
                    // The online tests set their own client version later on.
                    Version = GameApplication.Version;
                    // Adds a render component with the Tactical shader's material and runs one
                    // more frame before any test starts a map.
                    new GameObject("Scene").AddComponent<TacticalRenderComponent>().Material = new Material(Shader.Find("Tactical"));
                    Engine.RunFrame(1 / 60f);
                }
                // Another test may have made a different application current, so the shared one is
                // reinstated on every call.
                GameApplication.Instance = _app;
                return _app;
            }
        }

        public static MapDescriptor Map(GameApplication app, MapClassification classification)
        {
            MapDescriptor map = null;
            // GetMaps must raise OnMapsRefreshed before it returns, since the handler is detached
            // right after; the first map is returned, or null if no event came.
            EventHandler<MapRefreshEventArgs> take = (sender, e) => map = e.Maps.First();
            app.MapRepository.OnMapsRefreshed += take;
            app.MapRepository.GetMaps(classification);
            app.MapRepository.OnMapsRefreshed -= take;
            return map;
        }

        // The menu's start of a map: its document and players, through the state handler.
        public static void StartMap(GameApplication app, MapClassification classification, int campaignId = 0, int campaignNodeId = 0)
        {
            var map = Map(app, classification);
            MapData data = null;
            // The map data arrives by callback, so up to 10 frames are run until it is set.
            app.MapRepository.GetMapDataByGuid(map.Uid, loaded => data = loaded);
            for (int i = 0; i < 10 && data == null; i++)
                Engine.RunFrame(1 / 60f);
            // Players come from the descriptor's teams and types; campaign and node ids stay 0
            // unless a campaign map is started.
            app.StateHandler.StartGame(data.Data, map.Players.Select(each => new Player(each.Team, each.PlayerType)),
                campaignId, campaignNodeId, map.Uid);
            WhileLoading(app);
        }

        // The state handler starts the game once the scene's components have initialized.
        public static void WhileLoading(GameApplication app)
        {
            // Up to 30 frames while the state handler reports Loading; it returns at once if
            // loading is not under way.
            for (int i = 0; i < 30 && app.StateHandler.Loading; i++)
                Engine.RunFrame(1 / 60f);
        }

        public static void EndTurn(GameApplication app)
        {
            // Both orders go through the input manager like a player's own; nothing runs until the
            // caller runs frames.
            app.Input.InjectOrder(new PlayerOrder(app.Game.Processor, PlayerOrder.ActionType.EndTurn));
            app.Input.InjectOrder(new PlayerOrder(app.Game.Processor, PlayerOrder.ActionType.BeginTurn));
        }

        public static void RunUntilIdle(GameApplication app)
        {
            // Stops once the dispatcher is empty and no unit is busy, capped at 2000 frames.
            for (int i = 0; i < 2000 && (!app.Game.OrderDispatcher.IsEmpty || app.Game.Units.AnyUnitsBusy); i++)
                Engine.RunFrame(1 / 60f);
        }
    }

    [Collection("GameApplication")]
    public class StartTests
    {
        [Fact]
        public void StarterLoadsTheShippedData()
        {
            var app = StartedApp.Get();

            // The shipped data defines 12 grounds.
            Assert.Equal(12, app.Game.Map.Grounds.GroundDefinitions.Keys.Count());
            // Every listed template must exist; other templates are allowed.
            Assert.Subset(new HashSet<string>(app.Game.Units.UnitTemplates.Keys),
                new HashSet<string> { "carrier", "infantrybot", "lighttank", "mine", "minelayer", "trainengine", "trainwagon" });
            Assert.True(app.Game.MapObjects.MapObjectTemplates.Contains("wreck"));
            Assert.Equal("map_demo_name", StartedApp.Map(app, MapClassification.Official).DisplayName);
            Assert.Equal(2, StartedApp.Map(app, MapClassification.OfficialChallenge).Players.Length);
            Assert.Single(app.CampaignManager.Campaigns);
            Assert.Equal(3, app.HelpManager.GetTutorialEntries().Count());
            Assert.NotNull(app.Profiles.CurrentProfile);
            Assert.True(File.Exists(Path.Combine(app.Profiles.ProfilesPath, "profile.xml")));
            // The version is compared after trimming whitespace.
            Assert.Equal("1.0.0", StartedApp.Version.Trim());
            Assert.Equal("Menu", app.StateHandler.CurrentState);
        }

        [Fact]
        public void AUnitWithoutStatsIsLoggedAndSkipped()
        {
            var app = StartedApp.Get();
            var errors = new List<string>();
            // Only Error-level messages are collected.
            LogEventHandler collect = (sender, e) => { if (e.level == LogLevel.Error) errors.Add(e.message); };
            Logger.LoggingMessage += collect;
            // Loads an extra manifest into the running application: the unit without a stats
            // element is dropped with an error naming it, while the complete unit joins the
            // templates.
            app.Resources.LoadManifestXml(@"<battleworldsdata><units>
 <unit name=""nostats""><build cost=""1"" time=""1""/><movement cost=""1""/></unit>
 <unit name=""scout""><stats name=""unit_scout"" armorclass=""light""/><build cost=""1"" time=""1""/><movement cost=""1""/><action type=""move""/></unit>
</units></battleworldsdata>");
            Logger.LoggingMessage -= collect;

            Assert.True(app.Game.Units.UnitTemplates.Contains("scout"));
            Assert.False(app.Game.Units.UnitTemplates.Contains("nostats"));
            Assert.Contains(errors, message => message.Contains("nostats"));
        }

        [Fact]
        public void TheDemoMapStartsAndTheHumanMovesThroughTheInputMode()
        {
            var app = StartedApp.Get();
            StartedApp.StartMap(app, MapClassification.Official);
            Assert.Equal("Game", app.StateHandler.CurrentState);
            Assert.Equal(PlayerType.LocalHuman, app.Game.Processor.CurrentPlayer.PlayerType);

            Unit tank = app.Game.Units.GetUnit(1);
            // Selecting the tank's hex puts the input manager in the move mode.
            app.Game.Map.SelectHex(tank.Placement.Position);
            Assert.IsType<MoveUnitInputMode>(app.Input.GetInputMode());
            var target = new Hex(3, 2);
            // Hovering a hex and releasing SELECT orders the move; RunUntilIdle waits until the
            // tank has arrived.
            app.Input.injectMouseOverHex(target);
            app.Input.injectMouseUp(InputManager.MouseFunction.SELECT);
            StartedApp.RunUntilIdle(app);

            Assert.Equal(target, tank.Placement.Position);
            app.StateHandler.LeaveGame();
        }

        [Fact]
        public void ATapOnAnEmptyFieldOpensThePopupMenuAndEndTurnEndsTheHumansTurn()
        {
            var app = StartedApp.Get();
            // Reuses a popup menu component that already exists, or creates one.
            var menu = app.Components.Find<PopupMenuComponent>() ?? new GameObject("PopupMenu").AddComponent<PopupMenuComponent>();
            StartedApp.StartMap(app, MapClassification.Official);

            // A SELECT release on the empty field (0,0) opens the popup menu.
            app.Input.injectMouseOverHex(new Hex(0, 0));
            app.Input.injectMouseUp(InputManager.MouseFunction.SELECT);
            Assert.True(app.Input.PopupMenuOpen);
            // Entries that open a window are compared by their parameter, the rest by their
            // command.
            Assert.Equal(new[] { "EndTurn", "help_screen", "mission_end", "ingame_menu" },
                menu.Elements.Select(each => each.Command == "OpenWindow" ? each.Parameter : each.Command));
            // The first entry is EndTurn.
            menu.Pick(menu.Elements[0]);
            // Up to 60 frames until the current player is no longer the local human.
            for (int i = 0; i < 60 && app.Game.Processor.CurrentPlayer.PlayerType == PlayerType.LocalHuman; i++)
                Engine.RunFrame(1 / 60f);

            Assert.False(app.Input.PopupMenuOpen);
            Assert.Equal(PlayerType.LocalAI, app.Game.Processor.CurrentPlayer.PlayerType);
            app.StateHandler.LeaveGame();
        }

        [Fact]
        public void AMoveOutOfReachIsRefusedAndTheUnitStays()
        {
            var app = StartedApp.Get();
            StartedApp.StartMap(app, MapClassification.Official);
            Unit tank = app.Game.Units.GetUnit(1);
            Hex start = tank.Placement.Position;

            // The move ends at (6,2); the whole order is refused, so the tank does not even reach
            // (2,2) and stays on its start hex.
            app.Input.InjectOrder(new MoveOrder(tank, new List<Hex> { start, new Hex(2, 2), new Hex(6, 2) }));
            StartedApp.RunUntilIdle(app);

            Assert.Equal(start, tank.Placement.Position);
            app.StateHandler.LeaveGame();
        }

        [Fact]
        public void EndTurnHandsOverToTheComputerAndTheRoundComesBack()
        {
            var app = StartedApp.Get();
            StartedApp.StartMap(app, MapClassification.Official);
            var computerOrders = new List<Order>();
            // Only orders taken from the queue while the computer is playing are recorded.
            EventHandler<OrderEventArgs> record = (sender, e) =>
            {
                if (app.Game.Processor.CurrentPlayer.PlayerType == PlayerType.LocalAI) computerOrders.Add(e.Order);
            };
            app.Game.OrderDispatcher.OnOrderDequeued += record;

            StartedApp.EndTurn(app);
            for (int i = 0; i < 3000 && app.Game.Processor.CurrentRound < 2; i++)
                Engine.RunFrame(1 / 60f);
            app.Game.OrderDispatcher.OnOrderDequeued -= record;

            Assert.Equal(2, app.Game.Processor.CurrentRound);
            Assert.Equal(PlayerType.LocalHuman, app.Game.Processor.CurrentPlayer.PlayerType);
            Assert.NotEmpty(computerOrders);
            app.StateHandler.LeaveGame();
        }

        [Fact]
        public void DestroyingTheTargetEndsTheMissionAndLeavesTheGame()
        {
            var app = StartedApp.Get();
            StartedApp.StartMap(app, MapClassification.Official);
            bool humanWon = false;
            // Records whether team 1 won when the mission ends.
            EventHandler<GalsaNia.BW.Game.Core.Missions.MissionEndEventArgs> ended = (sender, e) => humanWon = e.MissionEnd.IsTeamVictorious(1);
            app.Game.Mission.MissionEnded += ended;

            Unit target = app.Game.Units.GetUnit(3);
            // 1000 damage destroys the target, which ends the mission.
            target.Modules.FindFirst<HealthModule>().ApplyDamage(app.Game.Units.GetUnit(1), 1000);
            // The mission end takes the state out of Game, capped at 600 frames.
            for (int i = 0; i < 600 && app.StateHandler.CurrentState == "Game"; i++)
                Engine.RunFrame(1 / 60f);
            app.Game.Mission.MissionEnded -= ended;

            Assert.True(humanWon);
            Assert.Equal("Menu", app.StateHandler.CurrentState);
        }

        [Fact]
        public void ASavedGameLoadsWithTheSameStateHash()
        {
            var app = StartedApp.Get();
            StartedApp.StartMap(app, MapClassification.Official);
            StartedApp.EndTurn(app);
            for (int i = 0; i < 3000 && app.Game.Processor.CurrentRound < 2; i++)
                Engine.RunFrame(1 / 60f);
            int hash = app.Game.GetStateHash();
            // CreateSavegame writes a file; after leaving the game, the listing read back is
            // matched to it by filename.
            var saved = app.SaveGameManager.CreateSavegame("test save");
            app.StateHandler.LeaveGame();

            var listed = app.SaveGameManager.GetSavegames().First(each => each.Filename == saved.Filename);
            // Loads from the listing's own game state, campaign ids and map guid, as the load menu
            // would.
            app.StateHandler.LoadGame(listed.GameState, listed.CampaignId, listed.CampaignNodeId, listed.MapGuid);
            StartedApp.WhileLoading(app);

            Assert.Equal("test save", listed.Name);
            Assert.Equal(2, app.Game.Processor.CurrentRound);
            Assert.Equal(hash, app.Game.GetStateHash());
            app.StateHandler.LeaveGame();
        }
    }
}
