/*
 * Exercises the game core without the engine on a small manifest (two grounds, one street, two map
 * objects and one tank template) and a 6x4 map with two opposed tanks, a rock and a trigger for
 * round 2. NewGame wires the manifest loaders into a fresh GameInstance's tables, LoadedGame loads
 * the map into it, and EndTurn queues an end and a begin order and dispatches them. The tests
 * check loading, turn and round order, that saving and loading keeps the state hash, the game log
 * and mid-round beacons, and that damaged save files are left out. A last test checks that
 * restarting the started application returns to the map's starting state.
 */
using System;
using System.IO;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Gamestate;
using GalsaNia.BW.Game.Core.Grounds;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.MapObjects;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Upgrades;
using GalsaNia.BW.Game.Core.Units.Weapons;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    public class GameTests
    {
        /// <summary>
        /// Ground 5 is land with movecost id 1 and ground 400 water with movecost id 5; the
        /// concrete street has movecost id 2. The tank lists movement costs only for ids 1 and 2,
        /// and its hitpoints of 100 and might of 10 feed the damage and game-log checks below.
        /// </summary>
        const string Manifest = @"<battleworldsdata>
<hexset>
 <texture name=""grass"" path=""Terrain/grass""/>
 <ground name=""meadow"" mapid=""5"" basetex=""grass"" type=""land"" jamfactor=""1"" movecostid=""1"" minimapColor=""90,140,60,255"" duststrength=""0.5""/>
 <ground name=""sea"" mapid=""400"" basetex=""grass"" type=""water"" jamfactor=""1"" movecostid=""5"" minimapColor=""30,60,160,255"" duststrength=""0""/>
 <street name=""concrete"" streetid=""1"" linkgroupid=""1"" movecostid=""2"" minimapColor=""128,128,128,255""/>
</hexset>
<mapobjects>
 <mapobject name=""wreck"" movecostid=""0"" lifetime=""2""><occupation><blockedhex x=""0"" y=""0""/></occupation></mapobject>
 <mapobject name=""rock"" movecostid=""-1""><occupation><blockedhex x=""0"" y=""0""/></occupation></mapobject>
</mapobjects>
<units>
 <unit name=""lighttank"" category=""vehicle"">
  <stats name=""unit_lighttank"" armorclass=""heavy""/>
  <property name=""hitpoints"" value=""100""/><property name=""movementPoints"" value=""4""/><property name=""vision"" value=""3""/><property name=""might"" value=""10""/>
  <build cost=""100"" time=""1""/>
  <movement cost=""-1""><movecost movecostID=""1"" cost=""1""/><movecost movecostID=""2"" cost=""1""/></movement>
  <action type=""move""/><action type=""attack""/>
 </unit>
</units>
</battleworldsdata>";

        /// <summary>
        /// Each grounds entry is ground mapid|street id, six per row over four rows. Street 1 lies
        /// on row 1 columns 1 to 3 and on row 2 column 3, and column 5 is sea in every row. Tank 1
        /// of team 1 starts at (1,1), tank 2 of team 2 at (4,2) and the rock at (2,2). The single
        /// trigger fires when team 1's turn starts in round 2.
        /// </summary>
        const string MapDocument = @"<battleworldsmap width=""6"" height=""4"">
<grounds>5|0 5|0 5|0 5|0 5|0 400|0 
5|0 5|1 5|1 5|1 5|0 400|0 
5|0 5|0 5|0 5|1 5|0 400|0 
5|0 5|0 5|0 5|0 5|0 400|0 </grounds>
<units><unit id=""1"" template=""lighttank"" team=""1"" x=""1"" y=""1"" direction=""SouthEast""/><unit id=""2"" template=""lighttank"" team=""2"" x=""4"" y=""2"" direction=""North""/></units>
<mapobjects><mapobject id=""1"" template=""rock"" x=""2"" y=""2"" direction=""North""/></mapobjects>
<state>
 <mission/>
 <processor currentTeam=""1"" currentRound=""1"" currentTurn=""1""><players>
  <player name=""Human"" team=""1"" type=""LocalHuman"" color=""0,0,255""/><player name=""Second"" team=""2"" type=""LocalHuman"" color=""255,0,0""/>
 </players></processor>
 <random z=""12345"" w=""42""/><dispatcher next_order_id=""1""/><variables/>
</state>
<triggers><triggeredAction name=""start"" count=""1""><trigger type=""TurnStarted"" team=""1"" round=""2""/></triggeredAction></triggers>
</battleworldsmap>";

        // Builds the game as the program does: the manifest loaders fill the tables that the
        // GameInstance is made from.
        static GameInstance NewGame()
        {
            // The loaders write into the same ManifestData the GameInstance was built from, so the
            // game sees the templates once LoadManifestXml has run even though it was made first.
            // The manifest has no upgrades or resolutiontable section, so those tables stay empty.
            var manifest = new ManifestData();
            var game = new GameInstance(manifest);
            var resources = new FileResourceManager();
            resources.AddManifestLoader("hexset", new GroundLoader(manifest.GroundDefs, manifest.StreetDefs));
            resources.AddManifestLoader("units", new UnitTemplateLoader(manifest.UnitTemplates));
            resources.AddManifestLoader("upgrades", new UnitUpgradeTemplateLoader(manifest.UnitUpgradeTemplates));
            resources.AddManifestLoader("resolutiontable", new ResolutionTableLoader(manifest.CombatTable));
            resources.AddManifestLoader("mapobjects", new MapObjectTemplateLoader(manifest.MapObjectTemplates));
            resources.LoadManifestXml(Manifest);
            return game;
        }

        static GameInstance LoadedGame()
        {
            var game = NewGame();
            // The map document's root element is battleworldsmap, so the serializer is opened on
            // that element.
            game.Load(ResourceManager.CreateSerializer(MapDocument, "battleworldsmap"));
            return game;
        }

        static void EndTurn(GameInstance game)
        {
            // EndTurn closes the current team's turn and BeginTurn opens the next one; neither
            // takes effect until Dispatch runs the queue.
            game.OrderDispatcher.Queue(new PlayerOrder(game.Processor, PlayerOrder.ActionType.EndTurn));
            game.OrderDispatcher.Queue(new PlayerOrder(game.Processor, PlayerOrder.ActionType.BeginTurn));
            game.OrderDispatcher.Dispatch(1f);
        }

        [Fact]
        public void MapDocumentLoadsIntoGame()
        {
            var game = LoadedGame();

            Assert.Equal(6, game.Map.Width);
            // Hex(5,3) is the last column of the last row, which is sea (mapid 400).
            Assert.Equal(400, game.Map.Grounds[new Hex(5, 3)]);
            // The hex at (2,1) carries street 1, concrete, whose movecost id is 2.
            Assert.Equal(2, game.Map.Streets.GetStreetMovecostId(game.Map.Streets[new Hex(2, 1)]));
            Assert.Equal(game.Units.GetUnit(1), game.Map.Units[new Hex(1, 1)]);
            Assert.Equal(2, game.Units.GetUnit(2).Team);
            // The mask keeps only the BLOCKED bit, so the check holds whatever other occupation
            // flags the rock's hex has for tank 1.
            Assert.Equal(NavLayer.FieldOccupationFlags.BLOCKED, game.Map.Nav[new Hex(2, 2)].GetOccupation(game.Units.GetUnit(1)) & NavLayer.FieldOccupationFlags.BLOCKED);
            Assert.Single(game.Triggers.Triggers);
            // The players come back in team order, 1 then 2, as the document lists them.
            Assert.Equal(new[] { 1, 2 }, game.Processor.GetPlayers().Select(p => p.Team));
        }

        [Fact]
        public void EndingTurnsPassesTheTurnAndStartsANewRound()
        {
            var game = LoadedGame();
            // Starts play on the loaded state; every test here calls it before ending a turn.
            game.Processor.StartAfterLoad();

            // Team 1 ending round 1 hands over to team 2 in the same round; team 2 ending it wraps
            // to team 1 and opens round 2, so the round advances only when play returns to the
            // first team.
            EndTurn(game);
            Assert.Equal(2, game.Processor.CurrentPlayer.Team);
            Assert.Equal(1, game.Processor.CurrentRound);

            EndTurn(game);
            Assert.Equal(1, game.Processor.CurrentPlayer.Team);
            Assert.Equal(2, game.Processor.CurrentRound);
        }

        [Fact]
        public void SaveThenLoadKeepsTheStateHash()
        {
            var game = LoadedGame();
            game.Processor.StartAfterLoad();
            EndTurn(game);
            // Advancing the random generator and damaging tank 2 make the saved state differ from
            // the map's starting state.
            game.Random.Next(0, 10);
            var health = game.Units.GetUnit(2).Modules.FindFirst<HealthModule>();
            health.ApplyDamage(game.Units.GetUnit(1), 30);
            int hash = game.GetStateHash();

            // SaveGamestate writes into a savegame node under a battleworldsdata root. The whole
            // document is turned to text, and the map is read back from savegame/map, the child
            // that this call nests it under.
            var save = ResourceManager.CreateSerializer("battleworldsdata").CreateChildNode("savegame");
            game.SaveGamestate(save);
            var text = save.GetParent().GetAsString();

            var loaded = NewGame();
            loaded.Load(ResourceManager.CreateSerializer(text, "battleworldsdata").GetChildNode("savegame/map"));
            loaded.Processor.StartAfterLoad();

            Assert.Equal(hash, loaded.GetStateHash());
            Assert.Equal(2, loaded.Processor.CurrentPlayer.Team);
            Assert.Equal(health.Hitpoints, loaded.Units.GetUnit(2).Modules.FindFirst<HealthModule>().Hitpoints);
            // Guards against the equality above passing only because neither game kept the damage.
            Assert.True(health.Hitpoints < 100);
            // The rock is the only map object and comes back on its hex.
            Assert.Equal(new Hex(2, 2), loaded.MapObjects.GetMapObjects().Single().Position);
        }

        [Fact]
        public void TheHashTellsADifferentState()
        {
            var game = LoadedGame();
            game.Processor.StartAfterLoad();
            int hash = game.GetStateHash();
            EndTurn(game);
            // One turn change alone must change the hash, so the hash covers at least whose turn
            // it is.
            Assert.NotEqual(hash, game.GetStateHash());
        }

        [Fact]
        public void GameLogRecordsRoundsAndReadsBack()
        {
            // Four turn ends with two teams complete rounds 1 and 2 and leave team 1 at the start
            // of round 3.
            var game = LoadedGame();
            game.Processor.StartAfterLoad();
            EndTurn(game);
            EndTurn(game);
            EndTurn(game);
            EndTurn(game);

            // Only completed rounds are logged, so two entries exist.
            Assert.Equal(new[] { 1, 2 }, game.GameLog.Rounds.Select(r => r.Round));
            // Each team starts with one tank of might 10, so team 2's might in round 1 is 10 and
            // the overall might of round 2 is 20, as checked after the reload.
            Assert.Equal(10, game.GameLog.Rounds[0].TeamStates[2].Might);
            Assert.Equal(1, game.GameLog.Rounds[1].TeamStates[1].UnitCount);

            // SaveMapState writes straight into a savegame root and Load takes that node itself,
            // unlike SaveGamestate, which nests the map under savegame/map.
            var save = ResourceManager.CreateSerializer("savegame");
            game.SaveMapState(save);
            var loaded = NewGame();
            loaded.Load(save);
            Assert.Equal(2, loaded.GameLog.Rounds.Count);
            Assert.Equal(20, loaded.GameLog.Rounds[1].OverallMight);
        }

        // The beacon an attack leaves lasts until the last turn of the round, a mid-round save
        // keeps it and the round's tallies, and the round still ends once after the load.
        [Fact]
        public void MidRoundSaveKeepsTheBeaconsAndTheRoundsTallies()
        {
            var game = LoadedGame();
            game.Processor.StartAfterLoad();
            // A one-round beacon at (0,3) in team 2's vision layer, set directly on the layer.
            game.Map.Visibility.GetLayer(2).AddTemporalBeaconOneRound(new Hex(0, 3));
            // Two team 1 beacons told apart by ID; each is registered with the game before
            // Execute, which gets null.
            foreach (var placed in new[] { new PlaceBeacon { Position = new Hex(0, 3), ID = "flare" }, new PlaceBeacon { Position = new Hex(5, 0), ID = "watch" } })
            {
                placed.Team = 1;
                placed.VisionPoints = 1;
                placed.RegisterWithGame(game);
                placed.Execute(null);
            }
            // 100 damage from team 2's tank equals tank 1's hitpoints, so tank 1 is destroyed:
            // team 1 loses a unit and team 2 destroys one.
            game.Units.GetUnit(1).Modules.FindFirst<HealthModule>().ApplyDamage(game.Units.GetUnit(2), 100);
            // Ends team 1's turn, so the save is taken mid-round 1, on team 2's turn.
            EndTurn(game);

            var save = ResourceManager.CreateSerializer("savegame");
            game.SaveMapState(save);
            var loaded = NewGame();
            loaded.Load(save);
            loaded.Processor.StartAfterLoad();
            // The one-round beacon survived the save and load.
            Assert.True(loaded.Map.Visibility.GetLayer(2)[0, 3].Visible);
            // Ending team 2's turn closes round 1, which clears the one-round beacon.
            EndTurn(loaded);

            Assert.False(loaded.Map.Visibility.GetLayer(2)[0, 3].Visible);
            // The removal names only the team and the ID, so only the flare at (0,3) goes and the
            // watch beacon at (5,0) stays.
            var remove = new PlaceBeacon { Team = 1, ID = "flare", Remove = true };
            remove.RegisterWithGame(loaded);
            Assert.True(loaded.Map.Visibility.GetLayer(1)[0, 3].Visible && loaded.Map.Visibility.GetLayer(1)[5, 0].Visible);
            remove.Execute(null);
            Assert.False(loaded.Map.Visibility.GetLayer(1)[0, 3].Visible);
            Assert.True(loaded.Map.Visibility.GetLayer(1)[5, 0].Visible);
            // Round 1 is logged once despite the reload and keeps the tallies counted before the
            // save.
            Assert.Equal(1, loaded.GameLog.Rounds.Single().TeamStates[1].UnitsLost);
            Assert.Equal(1, loaded.GameLog.Rounds.Single().TeamStates[2].UnitsDestroyed);
        }

        [Fact]
        public void DamagedSaveIsLeftOutOfTheSaveList()
        {
            // A unique temporary folder, deleted in the finally block even when an assertion
            // fails.
            var folder = Path.Combine(Path.GetTempPath(), "gametests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var game = LoadedGame();
                var doc = ResourceManager.CreateSerializer("battleworldsdata");
                var node = doc.CreateChildNode("savegame");
                node.SetAttribute("name", "good");
                node.SetAttribute("date", "2024-05-01T10:00:00");
                // One valid save; the next three files are damaged: empty, cut off after 60
                // characters, and missing the date attribute.
                game.SaveGamestate(node);
                File.WriteAllText(Path.Combine(folder, "savegame1.bwg"), doc.GetAsString());
                File.WriteAllText(Path.Combine(folder, "savegame2.bwg"), "");
                File.WriteAllText(Path.Combine(folder, "savegame3.bwg"), doc.GetAsString().Substring(0, 60));
                File.WriteAllText(Path.Combine(folder, "savegame4.bwg"), doc.GetAsString().Replace(" date=\"2024-05-01T10:00:00\"", ""));

                var saves = new SaveGameManager(new FileResourceManager(), game) { SaveGamePath = folder };
                var list = saves.GetSavegames();

                // Only the valid save is listed, and its two players come from the map's two
                // players.
                Assert.Equal("good", list.Single().Name);
                Assert.Equal(2, list.Single().Players.Length);
            }
            finally
            {
                Directory.Delete(folder, true);
            }
        }

        [Fact]
        public void RestartStartsTheSameMapAnew()
        {
            // Runs on the shared started application and its shipped official map, not the inline
            // map above.
            var app = StartedApp.Get();
            StartedApp.StartMap(app, GalsaNia.BW.Game.Core.Maps.MapClassification.Official);
            int hash = app.Game.GetStateHash();
            StartedApp.EndTurn(app);
            // Runs frames until the computer's turn ends and round 2 begins, capped at 3000
            // frames.
            for (int i = 0; i < 3000 && app.Game.Processor.CurrentRound < 2; i++)
                UnityEngine.Engine.RunFrame(1 / 60f);
            // Damage after round 2 begins makes the saved state differ from the start.
            app.Game.Units.GetUnit(1).Modules.FindFirst<HealthModule>().ApplyDamage(app.Game.Units.GetUnit(3), 30);
            var save = ResourceManager.CreateSerializer("battleworldsdata").CreateChildNode("savegame");
            app.Game.SaveGamestate(save);
            var mapGuid = app.StateHandler.MapGuid;

            // Restart must return to round 1 with exactly the starting hash.
            app.StateHandler.RestartGame();
            StartedApp.WhileLoading(app);
            Assert.Equal(1, app.Game.Processor.CurrentRound);
            Assert.Equal(hash, app.Game.GetStateHash());

            // A game loaded from a save of the map restarts from the map's data.
            app.StateHandler.LoadGame(save, 0, 0, mapGuid);
            StartedApp.WhileLoading(app);
            Assert.Equal(2, app.Game.Processor.CurrentRound);
            app.StateHandler.RestartGame();
            // WhileLoading stops as soon as Loading is false, so one frame runs first.
            UnityEngine.Engine.RunFrame(1 / 60f);
            StartedApp.WhileLoading(app);
            Assert.Equal(1, app.Game.Processor.CurrentRound);
            Assert.Equal(hash, app.Game.GetStateHash());
            app.StateHandler.LeaveGame();
        }
    }
}
