/*
 * Exercises the trigger system end to end: each test builds a fresh game from a small manifest and
 * a map document that carries its own mission targets, triggers, dialogs and map objects. It then
 * drives that game through queued end-of-turn orders or direct calls on units, dialogs and the
 * map. Finally it reads back the game variables, the mission-end and target-change events it
 * collected, the map tables and the remaining trigger counts. Every test depends on the same order
 * of calls: load the manifest, make the application the global instance, load the map, then start
 * the processor.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    // The program's one game instance sits in GameApplication.Instance, which the composite event
    // loaders read, so these tests do not run alongside each other.
    [Collection("GameApplication")]
    public class TriggerTests
    {
        /// <summary>
        /// The manifest gives two grounds: meadow with map id 5 and move cost id 1, and sea with
        /// map id 400 and move cost id 5. It also gives one street with id 1 and three map object
        /// templates. The crate has a listener hex rather than a blocked one, and the map-object
        /// test relies on that. The light tank lists move costs for ids 1 and 2 only, and its might
        /// of 10 is what the might-after-rounds target compares.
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
 <mapobject name=""crate"" movecostid=""0""><occupation><listenerhex x=""0"" y=""0""/></occupation></mapobject>
</mapobjects>
<units>
 <unit name=""lighttank"" category=""vehicle"" wreckType="""">
  <stats name=""unit_lighttank"" armorclass=""heavy""/>
  <property name=""hitpoints"" value=""100""/><property name=""movementPoints"" value=""4""/><property name=""vision"" value=""3""/><property name=""might"" value=""10""/>
  <build cost=""100"" time=""1""/>
  <movement cost=""-1""><movecost movecostID=""1"" cost=""1""/><movecost movecostID=""2"" cost=""1""/></movement>
  <action type=""move""/><action type=""attack""/>
 </unit>
</units>
</battleworldsdata>";

        // A 6x4 map, a tank of each team, two players; the test adds the mission targets, the
        // triggers and the dialogs.
        static string MapDocument(string mission, string triggers, string dialogs = "", string mapObjects = "")
        {
            // Each grounds row holds six "ground|street" pairs: five meadow fields and sea in
            // column 5, with four rows matching the height of 4. Both counters start at 0 as
            // Int32, because the tests read them with GetValue<int>. The processor starts on team
            // 1's turn in round 1.
            return @"<battleworldsmap width=""6"" height=""4"">
<grounds>5|0 5|0 5|0 5|0 5|0 400|0 
5|0 5|0 5|0 5|0 5|0 400|0 
5|0 5|0 5|0 5|0 5|0 400|0 
5|0 5|0 5|0 5|0 5|0 400|0 </grounds>
<units><unit id=""1"" template=""lighttank"" team=""1"" x=""1"" y=""1"" direction=""North""/><unit id=""2"" template=""lighttank"" team=""2"" x=""4"" y=""2"" direction=""North""/></units>
<mapobjects>" + mapObjects + @"</mapobjects>
<state>
 <mission>" + mission + @"</mission>
 <processor currentTeam=""1"" currentRound=""1"" currentTurn=""1""><players>
  <player name=""Human"" team=""1"" type=""LocalHuman"" color=""0,0,255""/><player name=""Computer"" team=""2"" type=""LocalAI"" color=""255,0,0""/>
 </players></processor>
 <random z=""12345"" w=""42""/><dispatcher next_order_id=""1""/>
 <variables><variable name=""counter"" type=""System.Int32"" value=""0""/><variable name=""reached"" type=""System.Int32"" value=""0""/></variables>
</state>
<triggers>" + triggers + @"</triggers>
<dialogs>" + dialogs + @"</dialogs>
</battleworldsmap>";
        }

        // The game as the program builds it: the application's manifest loaders fill the tables,
        // then its game loads the map document and starts.
        static GameInstance StartedGame(string mission, string triggers, string dialogs = "", string mapObjects = "")
        {
            // The routine runner handed to the application returns null for every routine it is
            // given.
            var app = new GameApplication(routine => null);
            app.Resources.LoadManifestXml(Manifest);
            // The global instance must be set before the map loads, because the composite event
            // loaders read GameApplication.Instance while parsing triggers.
            GameApplication.Initialize(app);
            var game = app.Game;
            // The map text is wrapped in a serializer whose root element name is
            // "battleworldsmap", matching the document's outer tag.
            game.Load(ResourceManager.CreateSerializer(MapDocument(mission, triggers, dialogs, mapObjects), "battleworldsmap"));
            // Starting the processor begins team 1's turn in round 1, so TurnStarted triggers for
            // that turn fire inside StartedGame, before the test can subscribe to anything.
            game.Processor.StartAfterLoad();
            return game;
        }

        /// <summary>
        /// Each call passes the turn to the next player: the first call after start begins team 2's
        /// turn in round 1, and the second begins team 1's turn in round 2. Both orders are queued
        /// before the single Dispatch, which therefore runs the end and the begin together.
        /// </summary>
        static void EndTurn(GameInstance game)
        {
            game.OrderDispatcher.Queue(new PlayerOrder(game.Processor, PlayerOrder.ActionType.EndTurn));
            game.OrderDispatcher.Queue(new PlayerOrder(game.Processor, PlayerOrder.ActionType.BeginTurn));
            game.OrderDispatcher.Dispatch(1f);
        }

        /// <summary>
        /// The list fills as MissionEnded is raised, so it sees only endings after this
        /// subscription; endings during StartedGame are missed.
        /// </summary>
        static List<MissionEndEventArgs> Ends(GameInstance game)
        {
            var ends = new List<MissionEndEventArgs>();
            game.Mission.MissionEnded += (sender, e) => ends.Add(e);
            return ends;
        }

        /// <summary>
        /// The chain runs as follows. A team 1 turn start adds 1 to counter and raises "ticked".
        /// "gate" sets reached only when counter is 2, and the change of reached to 1 fires the
        /// one-shot "won". Traced, counter reads 1 after start, stays 1 through team 2's turn, and
        /// becomes 2 at round 2, which ends the mission.
        /// </summary>
        [Fact]
        public void TurnNamedEventAndVariableTriggersEndTheMissionOnceTheConditionHolds()
        {
            var game = StartedGame("", @"
<triggeredAction name=""tick""><trigger type=""TurnStarted"" team=""1""/>
 <action type=""AddVariable"" variable=""counter"" value=""1""/><action type=""NamedEvent"" event=""ticked""/></triggeredAction>
<triggeredAction name=""gate""><trigger type=""NamedEvent"" event=""ticked""/>
 <condition type=""CompareVariable"" variable=""counter"" operator=""Equal"" value=""2""/>
 <action type=""SetVariable"" variable=""reached"" value=""1""/></triggeredAction>
<triggeredAction name=""won"" count=""1""><trigger type=""VariableChanged"" variable=""reached"" value=""1""/>
 <action type=""EndMission"" team=""1"" success=""true""/></triggeredAction>");
            var ends = Ends(game);

            // Loaded while stopped, the triggers joined the game when it started: round 1 counted.
            Assert.Equal(1, game.Variables.GetValue<int>("counter"));

            // Team 2's turn starts here, which does not match the team 1 filter on "tick".
            EndTurn(game);
            Assert.Equal(1, game.Variables.GetValue<int>("counter"));
            Assert.Empty(ends);

            EndTurn(game);
            Assert.Equal(2, game.Variables.GetValue<int>("counter"));
            Assert.Equal(1, game.Variables.GetValue<int>("reached"));
            // EndMission names team 1 with success, so team 1 wins and team 2 does not.
            Assert.True(ends.Single().MissionEnd.IsTeamVictorious(1));
            Assert.False(ends.Single().MissionEnd.IsTeamVictorious(2));
            // "won" was declared with count 1 and fired once, leaving 0.
            Assert.Equal(0, game.Triggers.Triggers.First(t => t.Name == "won").TriggerCount);
        }

        [Fact]
        public void AFalseConditionKeepsTheActionsAndTheCount()
        {
            // Nothing changes counter, so "counter > 5" stays false at every turn start.
            var game = StartedGame("", @"
<triggeredAction name=""never"" count=""1""><trigger type=""TurnStarted""/>
 <condition type=""CompareVariable"" variable=""counter"" operator=""Greater"" value=""5""/>
 <action type=""SetVariable"" variable=""reached"" value=""7""/></triggeredAction>");

            EndTurn(game);
            EndTurn(game);

            Assert.Equal(0, game.Variables.GetValue<int>("reached"));
            // The trigger matched its event twice without spending its single count, because the
            // condition failed both times.
            Assert.Equal(1, game.Triggers.Triggers.Single().TriggerCount);
        }

        [Fact]
        public void UnitDeathSetsTheTargetAndTheLastOneEndsTheMission()
        {
            // The target belongs to team 1 and starts in the Started state; the badge element
            // supplies maxRounds. "none left" ends the mission for team 2 with success false.
            var game = StartedGame(@"<target name=""killTank"" team=""1"" primary=""true"" state=""Started""/>
<badges><badge name=""maxRounds"" value=""10""/></badges>", @"
<triggeredAction name=""died""><trigger type=""UnitDied""><filter><id>2</id></filter></trigger>
 <action type=""SetMissionTargetState"" target=""killTank"" state=""Success""/></triggeredAction>
<triggeredAction name=""none left""><trigger type=""AllDestroyed""><filter><id>2</id></filter></trigger>
 <action type=""EndMission"" team=""2"" success=""false""/></triggeredAction>");
            var ends = Ends(game);
            var changes = new List<MissionTargetEventArgs>();
            game.Mission.MissionTargetChanged += (sender, e) => changes.Add(e);

            var tank = game.Units.GetUnit(2);
            // 1000 damage against 100 hitpoints kills unit 2, with unit 1 named as the damage
            // source.
            tank.Modules.FindFirst<HealthModule>().ApplyDamage(game.Units.GetUnit(1), 1000);
            game.OrderDispatcher.Dispatch(1f);

            var target = game.Mission.MissionTargets.Single();
            Assert.True(target.Fullfilled);
            // Exactly one target-change event arrives, and it reports a state change (Started to
            // Success) rather than a progress change.
            Assert.True(changes.Single().MissionTargetStateChanged);
            // Team 2's failed end leaves team 1 as the victor in this two-team game.
            Assert.True(ends.Single().MissionEnd.IsTeamVictorious(1));
            Assert.False(ends.Single().MissionEnd.IsTeamVictorious(2));
            Assert.Equal(10, game.Mission.Badges.MaxRounds);
        }

        [Fact]
        public void CompositesCountAndWaitForAllSubEvents()
        {
            // "count" fires after two UnitSelected events. "allTriggered" waits until both of its
            // filtered sub-events, one per unit id, have occurred.
            var game = StartedGame("", @"
<triggeredAction name=""twice""><trigger type=""count"" targetCount=""2""><subEvents>
  <event type=""UnitSelected""/></subEvents></trigger>
 <action type=""AddVariable"" variable=""counter"" value=""10""/></triggeredAction>
<triggeredAction name=""both""><trigger type=""allTriggered""><subEvents>
  <event type=""UnitSelected""><filter><id>1</id></filter></event>
  <event type=""UnitSelected""><filter><id>2</id></filter></event></subEvents><triggerFlags/></trigger>
 <action type=""AddVariable"" variable=""reached"" value=""1""/></triggeredAction>");

            // Two selections of unit 1 reach the count of 2 and add 10, but only unit 1's half of
            // "both" is satisfied, so reached stays 0.
            game.Units.SelectUnit(game.Units.GetUnit(1));
            game.Units.SelectUnit(game.Units.GetUnit(1));
            Assert.Equal(10, game.Variables.GetValue<int>("counter"));
            Assert.Equal(0, game.Variables.GetValue<int>("reached"));

            // Selecting unit 2 completes "both" on its first selection. The count trigger adds
            // nothing more across these two extra selections, so counter stays at 10.
            game.Units.SelectUnit(game.Units.GetUnit(2));
            game.Units.SelectUnit(game.Units.GetUnit(2));
            Assert.Equal(10, game.Variables.GetValue<int>("counter"));
            Assert.Equal(1, game.Variables.GetValue<int>("reached"));
        }

        [Fact]
        public void MapActionsChangeGroundsStreetsObjectsAndUnits()
        {
            // This one-shot trigger fires at round 2's start. In one step it turns field (0,3) to
            // sea, lays street 1 on (2,1), spawns a rock at (3,3) and a team 2 tank at (3,0). It
            // also moves unit 2 to team 1 and places beacon "b1" for team 1.
            var game = StartedGame("", @"
<triggeredAction name=""build"" count=""1""><trigger type=""TurnStarted"" round=""2""/>
 <action type=""ChangeGroundAction"" ground=""400""><field x=""0"" y=""3""/></action>
 <action type=""SetStreet"" street=""1""><field x=""2"" y=""1""/></action>
 <action type=""SpawnMapObject"" template=""rock"" x=""3"" y=""3"" direction=""North""/>
 <action type=""SpawnUnit"" template=""lighttank"" team=""2"" x=""3"" y=""0"" direction=""North""/>
 <action type=""ChangeTeam"" team=""1""><filter><id>2</id></filter></action>
 <action type=""PlaceBeacon"" x=""5"" y=""3"" vision=""1"" team=""1"" id=""b1""/></triggeredAction>");

            // The first call starts team 2's turn in round 1 and the second starts round 2, where
            // the trigger fires.
            EndTurn(game);
            EndTurn(game);

            Assert.Equal(400, game.Map.Grounds[new Hex(0, 3)]);
            Assert.Equal(1, game.Map.Streets[new Hex(2, 1)]);
            // The map began with no map objects, so the only one present is the spawned rock.
            Assert.Equal(new Hex(3, 3), game.MapObjects.GetMapObjects().Single().Position);
            // The spawned tank keeps team 2, because the ChangeTeam filter picks only the unit
            // with id 2.
            Assert.Equal(2, game.Map.Units[new Hex(3, 0)].Team);
            Assert.Equal(1, game.Units.GetUnit(2).Team);
            Assert.Equal("b1", game.Map.Visibility.GetLayer(1).Beacons.Single().ID);
        }

        [Fact]
        public void ADialogStartsAdvancesAndRunsItsActions()
        {
            // The trigger fires during StartAfterLoad (round 1). It starts "intro" at node "hello"
            // and then disables transition 2, which leaves only transition 1 on offer.
            var game = StartedGame("", @"
<triggeredAction name=""talk"" count=""1""><trigger type=""TurnStarted"" round=""1""/>
 <action type=""StartDialog"" dialog=""intro""/>
 <action type=""ActivateDialogTransition"" dialog=""intro"" node=""hello"" transition=""2"" active=""false""/></triggeredAction>", @"
<dialog name=""intro"" start=""hello"">
 <node name=""hello"" speaker=""commander"" text=""dlg_hello"">
  <transition id=""1"" target=""bye"" text=""dlg_ok""><action type=""SetVariable"" variable=""reached"" value=""3""/></transition>
  <transition id=""2"" target=""bye"" text=""dlg_no""/></node>
 <node name=""bye"" text=""dlg_bye""><onenter><action type=""AddVariable"" variable=""counter"" value=""5""/></onenter></node>
</dialog>");

            // The dialog is already running before any turn ends, because the round 1 trigger
            // fired while the game started.
            var dialog = game.Dialogs.CurrentDialog;
            Assert.Equal("hello", dialog.CurrentNode.Name);
            Assert.Equal(new[] { 1 }, dialog.CurrentNode.ActiveTransitions.Select(t => t.Id));
            Assert.Equal(new[] { "commander" }, dialog.GetActiveCharacters());

            // Taking transition 1 runs its own action (reached = 3), moves to "bye", and runs that
            // node's onenter action (counter + 5).
            dialog.TakeTransition(1);

            Assert.Equal("bye", dialog.CurrentNode.Name);
            Assert.Equal(3, game.Variables.GetValue<int>("reached"));
            Assert.Equal(5, game.Variables.GetValue<int>("counter"));
        }

        [Fact]
        public void MissionTargetsReachSuccessAndAWinningOneEndsTheMission()
        {
            // The three targets are all for team 1: hold unit 2, bring counter to 3, and hold the
            // might after 1 round. "gift" fires once at team 2's turn start, handing unit 2 to
            // team 1 and adding 1 to counter.
            var game = StartedGame(@"
<holdUnit name=""hold"" team=""1"" units=""2""/>
<counter name=""count"" team=""1"" variable=""counter"" target=""3""/>
<mightAfterRounds name=""might"" team=""1"" rounds=""1""/>", @"
<triggeredAction name=""gift"" count=""1""><trigger type=""TurnStarted"" team=""2""/>
 <action type=""ChangeTeam"" team=""1""><filter><id>2</id></filter></action>
 <action type=""AddVariable"" variable=""counter"" value=""1""/></triggeredAction>");
            var ends = Ends(game);
            var changes = new List<MissionTargetEventArgs>();
            game.Mission.MissionTargetChanged += (sender, e) => changes.Add(e);
            var targets = game.Mission.MissionTargets.ToDictionary(t => t.Name);

            // Team 2's turn starts and "gift" fires: unit 2 now belongs to team 1, which satisfies
            // "hold". counter is 1 of 3, which changes "count" without fulfilling it.
            EndTurn(game);

            Assert.True(targets["hold"].Fullfilled);
            Assert.False(targets["count"].Fullfilled);
            // This change flag marks progress on the target, as distinct from the state-change
            // flag checked in the unit-death test.
            Assert.Contains(changes, e => e.MissionTarget.Name == "count" && e.MissionTargetChanged);
            Assert.Empty(ends);

            EndTurn(game);

            // Round 2 starts: team 1 holds all the might, the winning target ends the mission.
            Assert.True(targets["might"].Fullfilled);
            Assert.True(ends.Single().MissionEnd.IsTeamVictorious(1));
        }

        [Fact]
        public void AConquestAndAMatchingUnitOnTheMapFireTheirTriggers()
        {
            // "conquered" fires whenever unit 2 changes team. "arrived" fires once when a unit
            // with id 3 is on the map.
            var game = StartedGame("", @"
<triggeredAction name=""conquered""><trigger type=""UnitChangedTeam""><filter><id>2</id></filter></trigger>
 <action type=""AddVariable"" variable=""counter"" value=""1""/></triggeredAction>
<triggeredAction name=""arrived"" count=""1""><trigger type=""HasUnit""><filter><id>3</id></filter></trigger>
 <action type=""AddVariable"" variable=""reached"" value=""1""/></triggeredAction>");

            // The team changes as a conquest makes them; only the filter's unit counts.
            game.Units.ChangeTeam(game.Units.GetUnit(1), 2, false);
            game.Units.ChangeTeam(game.Units.GetUnit(2), 1, false);
            // Two team changes happened, but only unit 2's passed the filter, so counter moved by
            // 1.
            Assert.Equal(1, game.Variables.GetValue<int>("counter"));
            Assert.Equal(0, game.Variables.GetValue<int>("reached"));

            // The spawned unit has id 3, so "arrived" fires at once.
            game.Units.Spawn(3, "lighttank", 1, new Hex(2, 2), SegmentDirection.North);
            Assert.Equal(1, game.Variables.GetValue<int>("reached"));
        }

        [Fact]
        public void AMovingUnitFiresLeftProximityAndDiscoveryEvents()
        {
            // "near" needs unit 1 within distance 1 of unit 2. "company" names only the triggering
            // unit 2 and no target filter. "seen" fires once when team 1 discovers the sea corner
            // (5,3).
            var game = StartedGame("", @"
<triggeredAction name=""left""><trigger type=""UnitLeft""><filter><id>1</id></filter><hexes><hex x=""1"" y=""1""/></hexes></trigger>
 <action type=""AddVariable"" variable=""counter"" value=""1""/></triggeredAction>
<triggeredAction name=""near""><trigger type=""UnitProximity"" distance=""1""><triggeringunitfilter><id>1</id></triggeringunitfilter><targetunitfilter><id>2</id></targetunitfilter></trigger>
 <action type=""AddVariable"" variable=""reached"" value=""1""/></triggeredAction>
<triggeredAction name=""company""><trigger type=""UnitProximity"" distance=""1""><triggeringunitfilter><id>2</id></triggeringunitfilter></trigger>
 <action type=""AddVariable"" variable=""counter"" value=""100""/></triggeredAction>
<triggeredAction name=""seen"" count=""1""><trigger type=""FieldDiscovered"" team=""1""><hexes><hex x=""5"" y=""3""/></hexes></trigger>
 <action type=""AddVariable"" variable=""reached"" value=""10""/></triggeredAction>");
            var tank = game.Units.GetUnit(1);

            // Leaving (1,1) for (2,1) fires "left"; from there unit 2 at (4,2) is still too far
            // for "near".
            tank.MoveTo(new Hex(2, 1), SegmentDirection.North);
            Assert.Equal(1, game.Variables.GetValue<int>("counter"));
            Assert.Equal(0, game.Variables.GetValue<int>("reached"));

            // Next to the enemy, and the sea corner comes into sight.
            tank.MoveTo(new Hex(3, 2), SegmentDirection.North);
            Assert.Equal(1, game.Variables.GetValue<int>("counter"));
            // 11 is 1 from "near" plus 10 from "seen". "company" did not fire, because its
            // triggering unit is unit 2, not the tank that moved.
            Assert.Equal(11, game.Variables.GetValue<int>("reached"));

            // The enemy moves away from every other unit: it is no company of its own.
            game.Units.GetUnit(2).MoveTo(new Hex(4, 0), SegmentDirection.North);
            // counter still 1 means "company" added none of its 100.
            Assert.Equal(1, game.Variables.GetValue<int>("counter"));
        }

        [Fact]
        public void AMapObjectsEnterActionsHealTheUnitAndRemoveTheObject()
        {
            // The crate sits on (2,1) with a listener hex. Its onenter actions name no unit or
            // object; the test expects them to heal the tank that enters and to remove the crate
            // itself.
            var game = StartedGame("", "", "", @"<mapobject id=""1"" template=""crate"" x=""2"" y=""1"" direction=""North""><onenter><action type=""HealUnit""/><action type=""RemoveMapObject""/></onenter></mapobject>");
            var tank = game.Units.GetUnit(1);
            var health = tank.Modules.FindFirst<HealthModule>();
            // After 40 damage from unit 2 the tank is below full health, so the heal has something
            // to restore.
            health.ApplyDamage(game.Units.GetUnit(2), 40);

            tank.MoveTo(new Hex(2, 1), SegmentDirection.North);
            Assert.Equal(health.MaxHitpoints, health.Hitpoints);
            Assert.Empty(game.MapObjects.GetMapObjects());
        }

        [Fact]
        public void MissionAndTriggersSurviveASaveGame()
        {
            // The target is saved already in the Success state. The trigger has count 3, a
            // condition and three actions, and it never fires before the save, because no unit
            // leaves (1,1).
            var game = StartedGame(@"<conquerUnit name=""take"" team=""1"" state=""Success""/>
<badges><badge name=""maxUnitsLost"" value=""2""/></badges>", @"
<triggeredAction name=""t"" count=""3""><trigger type=""UnitLeft""><hexes><hex x=""1"" y=""1""/></hexes></trigger>
 <condition type=""CompareVariable"" variable=""counter"" operator=""LessThan"" value=""4""/>
 <action type=""HealUnit""/><action type=""RemoveMapObject""/><action type=""OrbitalDropUnits"" team=""1"" x=""2"" y=""2""><unit>lighttank</unit></action></triggeredAction>");

            // A serializer with root "savegame" receives the game state; the map part is read back
            // below from its "map" child node.
            var save = ResourceManager.CreateSerializer("savegame");
            game.SaveGamestate(save);
            // The second game has no mission targets and no triggers of its own, so what the
            // asserts find after Load can only come from the save. It also replaces the global
            // application instance.
            var loaded = StartedGame("", "");
            loaded.Load(save.GetChildNode("map"));

            var target = (ConquerUnit)loaded.Mission.MissionTargets.Single();
            Assert.Equal(MissionTarget.MissionState.Success, target.State);
            Assert.Equal(2, loaded.Mission.Badges.MaxUnitsLost);
            var trigger = loaded.Triggers.Triggers.Single();
            // The count is still 3 because the trigger never fired before the save.
            Assert.Equal(3, trigger.TriggerCount);
            Assert.Equal(3, trigger.Actions.Count);
            Assert.NotNull(trigger.Condition);
        }
    }
}
