/*
 * Loads a one-unit-type manifest and a small all-meadow map into a GameApplication, then plays
 * whole rounds by queuing orders on the game's dispatcher and updating the application frame by
 * frame. PlayRound collects the computer's successful orders, so each scenario test can check what
 * the AI squad chose to do: attack, stay asleep until hit, step back or patrol. The last three
 * tests build behaviour-tree nodes and the threat intel directly, with no game loaded. A test
 * class of the same name elsewhere would share the "GameApplication" collection and so run one at
 * a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.AI.Behavior;
using GalsaNia.BW.Game.Core.AI.Intel;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    /// <summary>
    /// xUnit runs the test classes of one named collection one after another, never in parallel;
    /// the test that extracts a unit sets a static field, OrbitalSupport.Visualization, which other
    /// tests in the collection would see.
    /// </summary>
    [Collection("GameApplication")]
    public class AiTests
    {
        /// <summary>
        /// The one unit type, lighttank, has 100 hitpoints, 4 movement points and a cannon reaching
        /// exactly 1 field, with dmgheavy 30 against its own armorclass heavy. Every field is
        /// meadow, whose movecostID 1 costs 1 a step, so a tank covers 4 fields a turn.
        /// </summary>
        const string Manifest = @"<battleworldsdata>
<hexset>
 <texture name=""grass"" path=""Terrain/grass""/>
 <ground name=""meadow"" mapid=""5"" basetex=""grass"" type=""land"" jamfactor=""1"" movecostid=""1"" minimapColor=""90,140,60,255"" duststrength=""0.5""/>
</hexset>
<units>
 <unit name=""lighttank"" category=""vehicle"">
  <stats name=""unit_lighttank"" armorclass=""heavy""/>
  <property name=""hitpoints"" value=""100""/><property name=""movementPoints"" value=""4""/><property name=""vision"" value=""6""/>
  <property name=""attackpower"" value=""1""/><property name=""threat"" value=""1""/><property name=""might"" value=""10""/>
  <build cost=""100"" time=""1""/>
  <movement cost=""-1""><movecost movecostID=""1"" cost=""1""/></movement>
  <action type=""move""/><action type=""attack""/>
  <aspects><aspect type=""interact""><weapon type=""weapon_cannon""><property name=""minRange"" value=""1""/>
   <property name=""maxRange"" value=""1""/><property name=""dmgheavy"" value=""30""/></weapon></aspect></aspects>
 </unit>
</units>
</battleworldsdata>";

        // The human's tank stands 4 fields from the computer's: out of its reach this turn
        // unless it moves first.
        const string MapDocument = @"<battleworldsmap width=""9"" height=""5"">
<grounds>5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 
5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 
5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 
5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 
5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 5|0 </grounds>
<units><unit id=""1"" template=""lighttank"" team=""1"" x=""2"" y=""2"" direction=""SouthEast""/><unit id=""2"" template=""lighttank"" team=""2"" x=""6"" y=""2"" direction=""North""/></units>
<state>
 <mission/>
 <processor currentTeam=""1"" currentRound=""1"" currentTurn=""1""><players>
  <player name=""Human"" team=""1"" type=""LocalHuman"" color=""0,0,255""/><player name=""Computer"" team=""2"" type=""LocalAI"" color=""255,0,0""/>
 </players></processor>
 <random z=""12345"" w=""42""/><dispatcher next_order_id=""1""/><variables/>
</state>
<ai><player team=""2""><squad name=""hunters"" state=""Active"" mission=""SearchAndDestroy""><unit id=""2""/></squad></player></ai>
</battleworldsmap>";

        /// <summary>
        /// The manifest must be loaded before the map, because the map names ground id 5 and the
        /// lighttank template that only the manifest defines. StartAfterLoad runs only after Load
        /// has filled the game.
        /// </summary>
        static GameApplication LoadedGame(string map)
        {
            var app = new GameApplication(routine => null);
            app.Resources.LoadManifestXml(Manifest);
            app.Game.Load(ResourceManager.CreateSerializer(map, "battleworldsmap"));
            app.Game.Processor.StartAfterLoad();
            return app;
        }

        // Runs frames while the human's orders, the end of the turn and the computer's turn run:
        // each frame the dispatcher runs the queued orders and the AI adds its next one when the
        // queue is empty; the views show what the units did at once. Gives the computer's orders
        // that went through.
        static List<Order> PlayRound(GameApplication app, params Order[] humanOrders)
        {
            var game = app.Game;
            var shown = new List<UnitOrderVisualisationEventArgs>();
            var dispatched = new List<Order>();
            EventHandler<UnitOrderVisualisationEventArgs> show = (s, e) => shown.Add(e);
            // Only successful orders whose executer belongs to team 2 are kept, so the human's own
            // orders and the turn orders, which have no executer, never show up in the result.
            EventHandler<OrderEventArgs> record = (s, e) => { if (e.Success && e.Order.Executer != null && e.Order.Executer.Team == 2) dispatched.Add(e.Order); };
            // The module lists are taken once, before the round, so only units on the map at the
            // start are listened to. The handlers are removed at the end so a second PlayRound on
            // the same app does not record each event twice.
            var interacts = game.Units.GetUnits().Select(u => u.Modules.FindFirst<InteractModule>()).ToList();
            var moves = game.Units.GetUnits().Select(u => u.Modules.FindFirst<MovementModule>()).ToList();
            interacts.ForEach(m => m.InteractWithUnit += show);
            moves.ForEach(m => m.MoveUnit += show);
            game.OrderDispatcher.OnOrderDispatched += record;

            foreach (var order in humanOrders) game.OrderDispatcher.Queue(order);
            // EndTurn and BeginTurn are queued after the human's orders, so those orders still run
            // in team 1's turn before play passes to the computer.
            game.OrderDispatcher.Queue(new PlayerOrder(game.Processor, PlayerOrder.ActionType.EndTurn));
            game.OrderDispatcher.Queue(new PlayerOrder(game.Processor, PlayerOrder.ActionType.BeginTurn));
            // Frame 0 always runs. After that the loop goes on while orders are queued or team 2
            // still holds the turn, so it stops once the turn is back with team 1 and the queue is
            // empty. The cap of 50 frames ends a round that never finishes, which the test's
            // asserts then catch.
            for (int frame = 0; frame < 50 && (frame == 0 || !game.OrderDispatcher.IsEmpty || game.Processor.CurrentPlayer.Team == 2); frame++)
            {
                app.Update(1f);
                // Copying and clearing first means any event raised while these are replayed goes
                // into shown for the next frame instead of into the list being walked.
                var pending = shown.ToList();
                shown.Clear();
                foreach (var each in pending) each.Unit.OnOrderVisualized(each);
            }

            interacts.ForEach(m => m.InteractWithUnit -= show);
            moves.ForEach(m => m.MoveUnit -= show);
            game.OrderDispatcher.OnOrderDispatched -= record;
            return dispatched;
        }

        [Fact]
        public void TheComputerMovesToTheHumansTankAndAttacksIt()
        {
            var app = LoadedGame(MapDocument);
            var game = app.Game;
            var human = game.Units.GetUnit(1);
            var computer = game.Units.GetUnit(2);

            // The tanks are 4 fields apart with 4 movement points and range 1: the computer has to
            // spend a move to get next to the human before it can attack, so the move must come
            // first and the attack second.
            var orders = PlayRound(app);

            Assert.IsType<MoveOrder>(orders[0]);
            Assert.Equal(1, computer.Placement.Position.Distance(human.Placement.Position));
            Assert.IsType<UnitInteractOrder>(orders[1]);
            // One cannon hit of 30 leaves the human's tank below its 100 hitpoints.
            Assert.True(human.Modules.FindFirst<HealthModule>().Hitpoints < 100);
            Assert.Equal(1, game.Processor.CurrentPlayer.Team);
            // After the computer's turn the processor is back on team 1 and has gone from round 1
            // to round 2.
            Assert.Equal(2, game.Processor.CurrentRound);
        }

        // A map trigger takes one of the squad's units to orbit at the computer's first turn: the
        // squad plays on with the one left on the map.
        [Fact]
        public void TheComputerPlaysOnAfterATriggerExtractsOneOfItsUnits()
        {
            // Unit 3 joins team 2 and the hunters squad at (7,3). The trigger fires once, at team
            // 2's turn start in round 1, and its filter picks only unit 3.
            var app = LoadedGame(MapDocument.Replace("</units>", @"<unit id=""3"" template=""lighttank"" team=""2"" x=""7"" y=""3"" direction=""North""/></units>")
                .Replace(@"<unit id=""2""/></squad>", @"<unit id=""2""/><unit id=""3""/></squad>")
                .Replace("<ai>", @"<triggers><triggeredAction name=""extract"" count=""1""><trigger type=""TurnStarted"" team=""2"" round=""1""/>
<action type=""OrbitalExtractUnits""><filter><id>3</id></filter></action></triggeredAction></triggers><ai>"));
            GalsaNia.BW.Game.Core.Missions.Abilities.OrbitalSupport.Visualization = null;

            // Two rounds are played, so the squad must keep acting in the turn after the
            // extraction too; the round count then reaches 3.
            PlayRound(app);
            PlayRound(app);

            Assert.False(app.Game.Units.GetUnit(3).Placement.IsOnMap);
            Assert.Equal(1, app.Game.Processor.CurrentPlayer.Team);
            Assert.Equal(3, app.Game.Processor.CurrentRound);
        }

        [Fact]
        public void ASleepingSquadWakesWhenOneOfItsUnitsIsAttacked()
        {
            // Moving the computer to x 3 puts it next to the human's tank at x 2, in reach, yet a
            // squad in WakeOnAttack state gives no order in the first round.
            var app = LoadedGame(MapDocument.Replace(@"x=""6""", @"x=""3""").Replace("Active", "WakeOnAttack"));
            var game = app.Game;
            var human = game.Units.GetUnit(1);
            var computer = game.Units.GetUnit(2);

            Assert.Empty(PlayRound(app));

            // The human's attack is queued in team 1's turn, before the computer plays, and the
            // first order the woken squad gives is an attack on that tank.
            var answer = PlayRound(app, new UnitInteractOrder(human, computer));
            Assert.Equal(human, Assert.IsType<UnitInteractOrder>(answer.First()).TargetUnit);
        }

        [Fact]
        public void AUnitWithNoTargetStepsOutOfTheEnemysReach()
        {
            // The squad stands next to the enemy, but its mission attribute is swapped for a
            // combat radius of 0, so it has no target. Its single order must be a move that leaves
            // the human's reach of 1, with no attack made.
            var app = LoadedGame(MapDocument.Replace(@"x=""6""", @"x=""3""").Replace(@"mission=""SearchAndDestroy""", @"combat_radius=""0"""));
            var game = app.Game;
            var human = game.Units.GetUnit(1);
            var computer = game.Units.GetUnit(2);

            Assert.IsType<MoveOrder>(PlayRound(app).Single());
            Assert.True(computer.Placement.Position.Distance(human.Placement.Position) > 1);
            Assert.Equal(100, human.Modules.FindFirst<HealthModule>().Hitpoints);
        }

        [Fact]
        public void APatrolKeepsToItsOperationAreaWhenNoEnemyIsInItsCombatRadius()
        {
            // The human's tank is 4 fields away, outside the patrol's combat radius of 1, so the
            // squad should move toward its operation area at (8,4), the map's bottom right corner.
            var patrol = MapDocument
                .Replace(@"mission=""SearchAndDestroy""", @"mission=""PatrolPath"" combat_radius=""1""")
                .Replace(@"<unit id=""2""/>", @"<unit id=""2""/><operation_area x=""8"" y=""4""/>");
            var app = LoadedGame(patrol);
            var game = app.Game;
            var computer = game.Units.GetUnit(2);
            var area = new Hex(8, 4);
            int before = computer.Placement.Position.Distance(area);

            var orders = PlayRound(app);

            Assert.IsType<MoveOrder>(orders.Single());
            Assert.True(computer.Placement.Position.Distance(area) < before);
        }

        /// <summary>
        /// Records whether it was planned and whether it acted; Act gives null, so no order comes
        /// out of these trees.
        /// </summary>
        private class Leaf : IBehaviorTreeNode
        {
            public int Priority { get; set; }
            public float Rating { get; set; }
            public bool Planned, Acted;

            public Order Act() { Acted = true; return null; }
            public void Plan() { Planned = true; }
            public void Simulate(Forecast forecast) { }
        }

        [Fact]
        public void InSequenceTakesTheFirstValidChildAndInParallelTheBestRated()
        {
            // Both leaves have the same priority, so only the selection method and the ratings of
            // 0.1 and 0.9 decide which one acts.
            var first = new Leaf { Priority = 2, Rating = 0.1f };
            var second = new Leaf { Priority = 2, Rating = 0.9f };
            var sequence = new SelectorNode(SelectorNode.SelectionMethod.InSequence, first, second);
            sequence.Plan();
            sequence.Act();
            Assert.True(first.Acted);
            // InSequence stopped at the first valid child, so the second leaf was never planned.
            Assert.False(second.Planned);

            // The same leaves are reused, so first.Acted is reset; second.Planned stays true from
            // here on.
            first.Acted = false;
            var parallel = new SelectorNode(SelectorNode.SelectionMethod.InParallel, first, second);
            parallel.Plan();
            parallel.Act();
            Assert.True(second.Acted);
            Assert.False(first.Acted);
        }

        [Fact]
        public void AChildBelowItsRatingThresholdIsSkipped()
        {
            var weak = new Leaf { Priority = 2, Rating = 0.3f };
            var fallback = new Leaf { Priority = 1 };
            // The fallback has priority 1 and rating 0. While the wrapped leaf's rating of 0.3 is
            // below 0.5, the selector passes to the fallback.
            var tree = new SelectorNode(SelectorNode.SelectionMethod.InSequence, new RatingThreshold(0.5f, weak), fallback);
            tree.Plan();
            tree.Act();
            Assert.True(fallback.Acted);
            Assert.False(weak.Acted);

            // A rating equal to the threshold passes, so the check is inclusive: 0.5 against 0.5
            // lets the weak leaf act.
            weak.Rating = 0.5f;
            tree.Plan();
            tree.Act();
            Assert.True(weak.Acted);
        }

        [Fact]
        public void ThreatsAddUpPerArmorClassOverTheWeaponsRange()
        {
            // Threat adds up per hex and per armor class: (2,3) gets 30 + 20 = 50 heavy. The light
            // threat at (2,2) does not change its heavy value. A hex or class never given threat
            // gives 0, and Clear brings every value back to 0.
            var intel = new ImmediateThreatIntel();
            intel.IncreaseThreat("heavy", new[] { new Hex(2, 2), new Hex(2, 3) }, 30f);
            intel.IncreaseThreat("heavy", new[] { new Hex(2, 3) }, 20f);
            intel.IncreaseThreat("light", new[] { new Hex(2, 2) }, 5f);

            Assert.Equal(30f, intel.SampleThreat(new Hex(2, 2), "heavy"));
            Assert.Equal(50f, intel.SampleThreat(new Hex(2, 3), "heavy"));
            Assert.Equal(0f, intel.SampleThreat(new Hex(5, 5), "heavy"));
            Assert.Equal(0f, intel.SampleThreat(new Hex(2, 2), "air"));

            intel.Clear();
            Assert.Equal(0f, intel.SampleThreat(new Hex(2, 3), "heavy"));
        }
    }
}
