/*
 * Exercises unit behaviour by running real orders through the order dispatcher of a freshly built
 * game on an 8x6 meadow. Every test builds the game with StartedGame, then calls ShowOrders, which
 * subscribes to each unit's move and interact events. Run queues one order and reports whether the
 * dispatcher marked that order a success. Dispatch alternates dispatcher frames with
 * OnOrderVisualized calls, so orders waiting on a view can finish. Two tests drive the input
 * manager with simulated hover and mouse-up instead of building orders. Afterwards the tests read
 * positions, hitpoints, resources and module state back from the game.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Input;
using GalsaNia.BW.Game.Core.Missions.Abilities;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    // Combat and loading read the program's one game through GameApplication.Instance.
    [Collection("GameApplication")]
    public class UnitTests
    {
        /// <summary>
        /// The values the tests check come from here. The tank's cannon does 30 against heavy
        /// armour at range 1, and the tank shoots back once. The carrier holds one infantry-tagged
        /// unit, has 40 of 500 material, and repairs friends for 0.25 of their hitpoints at the
        /// cost of its joker action. The minelayer holds 1 of 2 mines and lays on its deploy hex
        /// (0,1). The fighter carries 10 fuel. The mine's bomb does 40 and destroys the mine. The
        /// train units move only on move cost id 4, which the rails street uses.
        /// </summary>
        const string Manifest = @"<battleworldsdata>
<hexset>
 <texture name=""grass"" path=""Terrain/grass""/>
 <ground name=""meadow"" mapid=""5"" basetex=""grass"" type=""land"" jamfactor=""1"" movecostid=""1"" minimapColor=""90,140,60,255"" duststrength=""0.5""/>
 <ground name=""sea"" mapid=""400"" basetex=""grass"" type=""water"" jamfactor=""1"" movecostid=""5"" minimapColor=""30,60,160,255"" duststrength=""0""/>
 <street name=""rails"" streetid=""256"" linkgroupid=""2"" movecostid=""4"" minimapColor=""80,80,80,255""/>
</hexset>
<mapobjects>
 <mapobject name=""wreck"" movecostid=""0"" lifetime=""2""><occupation><blockedhex x=""0"" y=""0""/></occupation></mapobject>
 <mapobject name=""rock"" movecostid=""-1""><occupation><blockedhex x=""0"" y=""0""/></occupation></mapobject>
</mapobjects>
<units>
 <unit name=""tank"" category=""vehicle"">
  <stats name=""unit_tank"" armorclass=""heavy""/>
  <property name=""hitpoints"" value=""100""/><property name=""movementPoints"" value=""5""/><property name=""vision"" value=""3""/>
  <property name=""attackpower"" value=""1""/><property name=""shootbacks"" value=""1""/>
  <build cost=""100"" time=""1""/>
  <movement cost=""-1""><movecost movecostID=""1"" cost=""1""/></movement>
  <action type=""move""/><action type=""attack""/>
  <aspects><aspect type=""interact""><weapon type=""cannon""><property name=""minRange"" value=""1""/><property name=""maxRange"" value=""1""/>
   <property name=""dmgheavy"" value=""30""/></weapon></aspect></aspects>
  <upgradescheme><upgrade type=""armor25"" gridPos=""0,0""/><upgrade type=""attackpower25"" gridPos=""1,0""><prereq>armor25</prereq></upgrade></upgradescheme>
 </unit>
 <unit name=""infantry"" category=""infantry"">
  <stats name=""unit_infantry"" armorclass=""light""/><tag>infantry</tag>
  <property name=""hitpoints"" value=""50""/><property name=""movementPoints"" value=""3""/>
  <build cost=""50"" time=""1""/><movement cost=""-1""><movecost movecostID=""1"" cost=""1""/></movement>
  <action type=""move""/>
 </unit>
 <unit name=""carrier"" category=""vehicle"">
  <stats name=""unit_carrier"" armorclass=""heavy""/>
  <property name=""hitpoints"" value=""100""/><property name=""movementPoints"" value=""4""/><property name=""attackpower"" value=""1""/>
  <build cost=""100"" time=""1""/><movement cost=""-1""><movecost movecostID=""1"" cost=""1""/></movement>
  <action type=""move""/><action type=""joker""/><resourcetable><resource type=""material"" value=""40"" cap=""500""/></resourcetable>
  <aspects><aspect type=""container"" capacity=""1""><include_for tag=""infantry""/></aspect>
   <aspect type=""interact""><tool type=""repair_tool"" affectedFaction=""friend"" actioncost=""joker""><property name=""minRange"" value=""1""/><property name=""maxRange"" value=""1""/>
    <property name=""healingPower"" value=""0.25""/></tool>
    <tool type=""hacker_weapon"" affectedFaction=""notfriend""><property name=""minRange"" value=""1""/><property name=""maxRange"" value=""1""/></tool>
    <tool type=""demine_and_pickup_tool"" actioncost=""joker""><property name=""minRange"" value=""1""/><property name=""maxRange"" value=""1""/></tool></aspect>
   <aspect type=""mode"" start=""undeployed""><mode name=""undeployed"" aura=""undeployed""><transition event=""interact"" mode=""deployed""/></mode>
    <mode name=""deployed"" aura=""deployed""><transition event=""interact"" mode=""undeployed""/></mode></aspect></aspects>
 </unit>
 <unit name=""depot"" category=""Buildings"">
  <stats name=""unit_depot"" armorclass=""heavy""/><property name=""hitpoints"" value=""200""/>
  <build cost=""300"" time=""1""/><movement cost=""-1""/>
  <aspects><aspect type=""conquerable"" points=""1""/></aspects>
 </unit>
 <unit name=""minelayer"" category=""vehicle"">
  <stats name=""unit_minelayer"" armorclass=""heavy""/><tag>minelayer</tag><property name=""hitpoints"" value=""100""/>
  <build cost=""100"" time=""1""/><movement cost=""-1""/><action type=""joker""/>
  <resourcetable><resource type=""mines"" value=""1"" cap=""2""/></resourcetable>
  <aspects><aspect type=""minelayer"" mine=""mine""><deployhex x=""0"" y=""1""/></aspect></aspects>
 </unit>
 <unit name=""fighter"" category=""aircraft"">
  <stats name=""unit_fighter"" armorclass=""heavy""/><property name=""hitpoints"" value=""80""/><build cost=""120"" time=""1""/><movement cost=""-1""/>
  <resourcetable><resource type=""fuel"" value=""10"" cap=""60""/></resourcetable><aspects><aspect type=""aircraft""/></aspects>
 </unit>
 <unit name=""mine"" category=""mine"" wreckType="""">
  <stats name=""unit_mine"" armorclass=""mine""/><tag>mine</tag><property name=""hitpoints"" value=""1""/><property name=""attackpower"" value=""1""/>
  <build cost=""10"" time=""1""/><movement cost=""-1""><movecost movecostID=""1"" cost=""1""/></movement>
  <aspects><aspect type=""sensor"" mayStepOn=""true""><event sensor=""Radius"" min=""0"" max=""0"" effect=""bombattack"" affectedFaction=""enemy"" pruning=""StopOnMe""/></aspect>
   <aspect type=""interact""><weapon type=""bomb"" effectOnSelf=""destruction""><property name=""minRange"" value=""0""/><property name=""maxRange"" value=""0""/>
    <property name=""dmgheavy"" value=""40""/></weapon></aspect></aspects>
 </unit>
 <unit name=""trainengine"" category=""train"">
  <stats name=""unit_trainengine"" armorclass=""heavy""/><property name=""hitpoints"" value=""150""/><property name=""movementPoints"" value=""6""/>
  <build cost=""150"" time=""1""/><movement cost=""-1""><movecost movecostID=""4"" cost=""1""/></movement><action type=""move""/>
  <aspects><aspect type=""trainmovement""/><aspect type=""hitch"" front=""false"" back=""true""/></aspects>
 </unit>
 <unit name=""trainwagon"" category=""train"">
  <stats name=""unit_trainwagon"" armorclass=""heavy""/><property name=""hitpoints"" value=""100""/><property name=""movementPoints"" value=""0""/>
  <build cost=""60"" time=""1""/><movement cost=""-1""><movecost movecostID=""4"" cost=""1""/></movement><action type=""move""/>
  <aspects><aspect type=""trainmovement""/><aspect type=""hitch"" front=""true"" back=""true""/></aspects>
 </unit>
</units>
<upgrades><upgrade name=""armor25"" icon=""upgrade_armor"" passive=""true""/><upgrade name=""attackpower25"" icon=""upgrade_attack""/></upgrades>
</battleworldsdata>";

        // An 8x6 meadow with a rock, rails along column 6 if asked; the test places the units.
        static string MapDocument(string units, bool rails = false)
        {
            // With rails set, one row reads "5|0 5|0 5|0 5|0 5|0 5|0 5|256 5|0 \n": column 6
            // carries street 256. Six such rows are joined and the last newline is trimmed. Both
            // players are LocalHuman, the map has no triggers, and a rock stands on (3,2).
            string row = string.Join(" ", Enumerable.Range(0, 8).Select(x => rails && x == 6 ? "5|256" : "5|0")) + " \n";
            return @"<battleworldsmap width=""8"" height=""6"">
<grounds>" + string.Concat(Enumerable.Repeat(row, 6)).TrimEnd('\n') + @"</grounds>
<units>" + units + @"</units>
<mapobjects><mapobject id=""1"" template=""rock"" x=""3"" y=""2"" direction=""North""/></mapobjects>
<state>
 <mission/>
 <processor currentTeam=""1"" currentRound=""1"" currentTurn=""1""><players>
  <player name=""Human"" team=""1"" type=""LocalHuman"" color=""0,0,255""/><player name=""Other"" team=""2"" type=""LocalHuman"" color=""255,0,0""/>
 </players></processor>
 <random z=""12345"" w=""42""/><dispatcher next_order_id=""1""/><variables/>
</state>
</battleworldsmap>";
        }

        // The game as the program builds it: the application's loaders read the manifest, its
        // game loads the map document and starts.
        static GameInstance StartedGame(string units, bool rails = false)
        {
            var app = new GameApplication(routine => null);
            app.Resources.LoadManifestXml(Manifest);
            // The global instance is set before loading, because combat and loading read the game
            // through GameApplication.Instance.
            GameApplication.Initialize(app);
            var game = app.Game;
            game.Load(ResourceManager.CreateSerializer(MapDocument(units, rails), "battleworldsmap"));
            // Starting the processor begins team 1's turn in round 1, so team 1's units can act at
            // once.
            game.Processor.StartAfterLoad();
            return game;
        }

        // Stands in for the unit views: what the modules ask to show is shown at once, and each
        // unit is told its order was visualized, as UnitController does after its animation.
        static List<UnitOrderVisualisationEventArgs> ShowOrders(GameInstance game)
        {
            var shown = new List<UnitOrderVisualisationEventArgs>();
            System.Action<Unit> view = unit =>
            {
                unit.Modules.FindFirst<MovementModule>().MoveUnit += (s, e) => shown.Add(e);
                unit.Modules.FindFirst<InteractModule>().InteractWithUnit += (s, e) => shown.Add(e);
            };
            // Units already on the map are hooked now. The OnUnitAdded handler hooks units that
            // appear later, for example produced ones, so their orders can also complete.
            foreach (Unit unit in game.Units.GetUnits()) view(unit);
            game.Units.OnUnitAdded += (s, e) => view(e.Unit);
            return shown;
        }

        /// <summary>
        /// Only the dispatched event for this exact order sets the result, and false comes back if
        /// it never arrives. Every call leaves its handler subscribed, but earlier handlers compare
        /// against their own order, so they never change this result.
        /// </summary>
        static bool Run(GameInstance game, Order order, List<UnitOrderVisualisationEventArgs> shown)
        {
            bool result = false;
            game.OrderDispatcher.OnOrderDispatched += (s, e) => { if (e.Order == order) result = e.Success; };
            game.OrderDispatcher.Queue(order);
            Dispatch(game, shown);
            return result;
        }

        // The frames after a tap or a queued order: dispatch and show until the order is done.
        static void Dispatch(GameInstance game, List<UnitOrderVisualisationEventArgs> shown)
        {
            // Twenty frames with a step of 1 give multi-step orders time to finish. The shown
            // events are copied and the list cleared before each OnOrderVisualized call, because a
            // callback can add new events to the list, and changing a List during foreach would
            // throw.
            for (int frame = 0; frame < 20; frame++)
            {
                game.OrderDispatcher.Dispatch(1f);
                var pending = shown.ToList();
                shown.Clear();
                foreach (var each in pending) each.Unit.OnOrderVisualized(each);
            }
            // After the frames every queued order must be gone, which catches an order that never
            // completed.
            Assert.True(game.OrderDispatcher.IsEmpty);
        }

        // A tap of the player on a field, through the program's input manager.
        static void Tap(Hex field)
        {
            // The hex is hovered first, so that the mouse-up, flagged as both select and interact,
            // acts on it; a null hex hovers nothing.
            GameApplication.Instance.Input.injectMouseOverHex(field);
            GameApplication.Instance.Input.injectMouseUp(InputManager.MouseFunction.SELECT | InputManager.MouseFunction.INTERACT);
        }

        /// <summary>
        /// The shared team 1 tank stands on (1,2).
        /// </summary>
        const string Tank1 = @"<unit id=""1"" template=""tank"" team=""1"" x=""1"" y=""2"" direction=""North""/>";

        [Fact]
        public void AMoveOrderTakesTheUnitAlongTheNavLayersPathAroundTheRock()
        {
            var game = StartedGame(Tank1);
            var shown = ShowOrders(game);
            Unit tank = game.Units.GetUnit(1);
            var movement = tank.Modules.FindFirst<MovementModule>();
            Hex target = new Hex(5, 2);

            // Walking straight from (1,2) to (5,2) would cross the rock on (3,2), so the path has
            // to bend around it while staying within the 5 movement points.
            List<Hex> path = movement.FindPath(target).ToList();

            Assert.Equal(target, path.Last());
            Assert.DoesNotContain(new Hex(3, 2), path);
            Assert.True(Run(game, new MoveOrder(tank, path), shown));
            Assert.Equal(target, tank.Placement.Position);
            // Both map cells are updated: the target holds the tank and the start field is left
            // empty.
            Assert.Equal(tank, game.Map.Units[target]);
            Assert.Null(game.Map.Units[new Hex(1, 2)]);
        }

        [Fact]
        public void AMoveBeyondTheMovementPointsIsRefusedAndTheUnitStays()
        {
            var game = StartedGame(@"<unit id=""1"" template=""tank"" team=""1"" x=""1"" y=""1"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit tank = game.Units.GetUnit(1);
            Hex far = new Hex(6, 4);
            // FindPath returns an empty result when the field lies out of the tank's reach.
            Assert.Empty(tank.Modules.FindFirst<MovementModule>().FindPath(far));

            // A hand-built path skipping from (2,1) straight to (6,4) is refused, and the tank
            // keeps its field.
            Assert.False(Run(game, new MoveOrder(tank, new List<Hex> { new Hex(2, 1), far }), shown));
            Assert.Equal(new Hex(1, 1), tank.Placement.Position);
        }

        [Fact]
        public void AnAttackTakesTheWeaponsDamageForTheArmourClassAndTheTargetShootsBack()
        {
            // The tanks stand side by side on (1,2) and (2,2), within the cannon's range of
            // exactly 1.
            var game = StartedGame(Tank1 + @"<unit id=""2"" template=""tank"" team=""2"" x=""2"" y=""2"" direction=""North""/>");
            var shown = ShowOrders(game);
            var attacks = new List<AttackUnitEventArgs>();
            foreach (Unit unit in game.Units.GetUnits())
                unit.Modules.FindFirst<InteractModule>().InteractWithUnit += (s, e) => attacks.Add((AttackUnitEventArgs)e);
            Unit attacker = game.Units.GetUnit(1), target = game.Units.GetUnit(2);

            Assert.True(Run(game, new UnitInteractOrder(attacker, target), shown));

            // Two events arrive: the attack, then the single shootback of the target.
            Assert.Equal(2, attacks.Count);
            // The cannon's 30 against heavy armour lands between 29 and 32, so the damage varies
            // around its listed value.
            Assert.InRange(attacks[0].AttackResult.Damage, 29, 32);
            Assert.Equal(100 - attacks[0].AttackResult.Damage, target.Modules.FindFirst<HealthModule>().Hitpoints);
            Assert.True(attacks[1].IsReaction);
            Assert.Equal(attacker, attacks[1].AttackResult.Defender);
            Assert.Equal(100 - attacks[1].AttackResult.Damage, attacker.Modules.FindFirst<HealthModule>().Hitpoints);
        }

        [Fact]
        public void AUnitAtZeroHitPointsDiesAndLeavesItsWreck()
        {
            var game = StartedGame(Tank1 + @"<unit id=""2"" template=""tank"" team=""2"" x=""2"" y=""2"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit attacker = game.Units.GetUnit(1), target = game.Units.GetUnit(2);
            // At 10 hitpoints any hit within the 29 to 32 range kills, so no shootback follows;
            // the attacker's hitpoints staying at 100 confirms this.
            target.Modules.FindFirst<HealthModule>().Hitpoints = 10;
            var died = new List<Unit>();
            game.Units.OnUnitDied += (s, e) => died.Add(e.Unit);

            Assert.True(Run(game, new UnitInteractOrder(attacker, target), shown));

            Assert.Equal(new[] { target }, died);
            Assert.Null(game.Units.GetUnit(2));
            Assert.Null(game.Map.Units[new Hex(2, 2)]);
            // The dead tank leaves a "wreck" map object on its field.
            Assert.Contains(game.MapObjects.GetMapObjects(), o => o.Template.Name == "wreck" && o.Position == new Hex(2, 2));
            Assert.Equal(100, attacker.Modules.FindFirst<HealthModule>().Hitpoints);
        }

        [Fact]
        public void AUnitLoadsIntoACarrierByMovingOntoItAndIsUnloadedOntoAField()
        {
            // The carrier on (4,3) has one infantry unit on each side of it, on (3,3) and (5,3).
            var game = StartedGame(@"<unit id=""3"" template=""carrier"" team=""1"" x=""4"" y=""3"" direction=""North""/>
<unit id=""4"" template=""infantry"" team=""1"" x=""3"" y=""3"" direction=""North""/><unit id=""5"" template=""infantry"" team=""1"" x=""5"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit carrier = game.Units.GetUnit(3), first = game.Units.GetUnit(4), second = game.Units.GetUnit(5);
            var container = carrier.Modules.FindFirst<ContainerModule>();
            Hex carrierField = carrier.Placement.Position;

            // Moving onto the carrier's field loads the unit, which then leaves the map.
            Assert.True(Run(game, new MoveOrder(first, first.Modules.FindFirst<MovementModule>().FindPath(carrierField).ToList()), shown));
            Assert.True(container.HasLoaded(first));
            Assert.False(first.Placement.IsOnMap);

            // The carrier is full: its field is no end for a move of the second unit.
            Assert.Empty(second.Modules.FindFirst<MovementModule>().FindPath(carrierField));
            Assert.False(Run(game, new MoveOrder(second, new List<Hex> { carrierField }), shown));
            Assert.True(second.Placement.IsOnMap);

            Hex outside = new Hex(4, 4);
            // Unloading onto the free field (4,4) puts the unit back on the map.
            Assert.True(Run(game, new UnloadUnitOrder(carrier, first, outside), shown));
            Assert.False(container.HasLoaded(first));
            Assert.Equal(first, game.Map.Units[outside]);
            // The unloaded unit is not active.
            Assert.False(first.IsActive());
        }

        [Fact]
        public void ALaidMineHidesAndDamagesTheEnemyUnitThatMovesOntoIt()
        {
            // The minelayer belongs to team 2, so the mine it lays is an enemy of team 1's tank.
            var game = StartedGame(Tank1 + @"<unit id=""6"" template=""minelayer"" team=""2"" x=""3"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit tank = game.Units.GetUnit(1), layer = game.Units.GetUnit(6);
            // (3,4) is the minelayer's field (3,3) plus its deploy offset (0,1).
            Hex field = new Hex(3, 4);

            Assert.True(Run(game, new LayMineOrder(layer, field), shown));
            Unit mine = game.Map.Units[field];
            Assert.Equal("mine", mine.Template.Name);
            Assert.True(mine.IsHiddenFor(1));
            Assert.Equal(0, layer.Resources.GetValue("mines"));
            // With 0 of its mines left, the second lay is refused.
            Assert.False(Run(game, new LayMineOrder(layer, new Hex(4, 4)), shown));

            Assert.True(Run(game, new MoveOrder(tank, tank.Modules.FindFirst<MovementModule>().FindPath(field).ToList()), shown));
            Assert.Equal(field, tank.Placement.Position);
            // The bomb's 40 lands between 38 and 42, and the mine destroys itself when it goes
            // off.
            Assert.InRange(tank.Modules.FindFirst<HealthModule>().Hitpoints, 100 - 42, 100 - 38);
            Assert.Null(game.Units.GetUnit(mine.Id));
        }

        [Fact]
        public void TheDemineToolClearsAMineOffTheMapAndRefusesAUnitThatIsNoMine()
        {
            // The enemy tank on (1,3) and the enemy mine on (3,3) both lie at range 1 from the
            // carrier on (2,3).
            var game = StartedGame(@"<unit id=""3"" template=""carrier"" team=""1"" x=""2"" y=""3"" direction=""North""/>
<unit id=""1"" template=""tank"" team=""2"" x=""1"" y=""3"" direction=""North""/><unit id=""9"" template=""mine"" team=""2"" x=""3"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit carrier = game.Units.GetUnit(3);

            // The tank is an enemy within range, yet the interaction is refused.
            Assert.False(Run(game, new UnitInteractOrder(carrier, game.Units.GetUnit(1)), shown));
            // Interacting with the mine succeeds and removes it from both the unit list and the
            // map.
            Assert.True(Run(game, new UnitInteractOrder(carrier, game.Units.GetUnit(9)), shown));
            Assert.Null(game.Units.GetUnit(9));
            Assert.Null(game.Map.Units[new Hex(3, 3)]);
        }

        [Fact]
        public void ConqueringTheLastPointChangesTheBuildingsTeam()
        {
            var game = StartedGame(@"<unit id=""3"" template=""carrier"" team=""1"" x=""2"" y=""3"" direction=""North""/><unit id=""7"" template=""depot"" team=""2"" x=""3"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit carrier = game.Units.GetUnit(3), depot = game.Units.GetUnit(7);

            // The depot needs only 1 conquest point, so a single interaction passes it to team 1
            // together with its owner player.
            Assert.True(Run(game, new UnitInteractOrder(carrier, depot), shown));
            Assert.Equal(1, depot.Team);
            Assert.Equal(1, depot.OwnerPlayer.Team);
        }

        [Fact]
        public void RepairHealsADamagedFriendAndRefusesAnUndamagedOne()
        {
            var game = StartedGame(@"<unit id=""3"" template=""carrier"" team=""1"" x=""2"" y=""3"" direction=""North""/><unit id=""1"" template=""tank"" team=""1"" x=""3"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit carrier = game.Units.GetUnit(3), tank = game.Units.GetUnit(1);
            var health = tank.Modules.FindFirst<HealthModule>();

            // The tank is at full health, so repairing it is refused.
            Assert.False(Run(game, new UnitInteractOrder(carrier, tank), shown));
            health.Hitpoints = 40;
            Assert.True(Run(game, new UnitInteractOrder(carrier, tank), shown));
            // 40 + 0.25 × 100 = 65: the repair adds the tool's healing power as a share of the 100
            // maximum hitpoints.
            Assert.Equal(65, health.Hitpoints);
        }

        [Fact]
        public void SwitchingTheModeAppliesItsAuraAndNeedsTheJokerAction()
        {
            var game = StartedGame(@"<unit id=""3"" template=""carrier"" team=""1"" x=""2"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit carrier = game.Units.GetUnit(3);
            var modes = carrier.Modules.FindFirst<ModeModule>();

            // Interacting with itself switches the carrier from "undeployed" to "deployed", and
            // the deployed aura sets the movement points to 0.
            Assert.True(Run(game, new UnitInteractOrder(carrier, carrier), shown));
            Assert.Equal("deployed", modes.CurrentModeName);
            Assert.Equal(0, carrier.Properties.Get("movementPoints"));
            Assert.False(carrier.Modules.FindFirst<MovementModule>().CanMove());

            // The first switch used the carrier's joker action, and the second is refused with the
            // mode left unchanged.
            Assert.False(Run(game, new UnitInteractOrder(carrier, carrier), shown));
            Assert.Equal("deployed", modes.CurrentModeName);
        }

        [Fact]
        public void AnUpgradeAppliesItsAuraOnceItsPrerequisiteIsActive()
        {
            var game = StartedGame(Tank1);
            var shown = ShowOrders(game);
            Unit tank = game.Units.GetUnit(1);
            var experience = tank.Modules.FindFirst<ExperienceModule>();
            // One open upgrade is granted so that the ordering rules, not a lack of points, decide
            // each result.
            experience.OpenUpgradesCounter = 1;

            // attackpower25 lists armor25 as its prerequisite, which is not yet active, so this is
            // refused.
            Assert.False(Run(game, new UpgradeOrder(tank, "attackpower25"), shown));
            Assert.True(Run(game, new UpgradeOrder(tank, "armor25"), shown));
            // armor25 raises the armour to 0.25 and uses up the one open upgrade.
            Assert.Equal(0.25f, tank.Properties.Get("armor"));
            Assert.True(experience.UpgradeScheme.Get("armor25").Active);
            Assert.Equal(0, experience.OpenUpgradesCounter);
        }

        [Fact]
        public void AnOrderWrittenOutIsReadBackAndRunsOnTheUnitItNames()
        {
            var game = StartedGame(Tank1);
            var shown = ShowOrders(game);
            Unit tank = game.Units.GetUnit(1);
            Hex target = new Hex(2, 3);
            var node = ResourceManager.CreateSerializer("order");
            OrderFactory.SerializeOrder(new MoveOrder(tank, tank.Modules.FindFirst<MovementModule>().FindPath(target).ToList()), node);

            // The order is written to a node named "order", turned into text and parsed back, so
            // the copy is built only from what was written.
            Order copy = OrderFactory.DeserializeOrder(ResourceManager.CreateSerializer(node.GetAsString(), "order"));

            // The copy has no executing unit attached yet, and running it still moves tank 1.
            Assert.Null(copy.Executer);
            Assert.True(Run(game, copy, shown));
            Assert.Equal(target, tank.Placement.Position);
        }

        [Fact]
        public void ProducingAUnitPaysItsBuildCostAndIsRefusedWithoutTheMaterial()
        {
            var game = StartedGame(@"<unit id=""3"" template=""carrier"" team=""1"" x=""2"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit carrier = game.Units.GetUnit(3);
            var container = carrier.Modules.FindFirst<ContainerModule>();

            // The carrier's 40 material is less than the infantry's cost of 50, so production is
            // refused and nothing is loaded.
            Assert.False(Run(game, new ProduceUnitOrder(carrier, "infantry"), shown));
            Assert.Empty(container.GetLoadedUnits());

            carrier.Resources.ChangeAmount("material", 60);
            // 40 + 60 = 100 material, and paying 50 for the infantry leaves 50.
            Assert.True(Run(game, new ProduceUnitOrder(carrier, "infantry"), shown));
            var built = container.GetLoadedUnits().Single();
            Assert.Equal("infantry", game.Units.GetUnit(built.Id).Template.Name);
            // The produced unit waits in the container, is locked, and is also registered in the
            // game's unit table.
            Assert.True(built.Locked);
            Assert.Equal(50, carrier.Resources.GetValue("material"));
        }

        [Fact]
        public void TransferringResourcesMovesTheAmountAndIsRefusedBeyondWhatTheSourceHolds()
        {
            var game = StartedGame(@"<unit id=""3"" template=""carrier"" team=""1"" x=""2"" y=""3"" direction=""North""/><unit id=""8"" template=""carrier"" team=""1"" x=""5"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit source = game.Units.GetUnit(3), target = game.Units.GetUnit(8);

            // Each carrier starts with 40 material: 40 − 30 = 10 at the source and 40 + 30 = 70 at
            // the target.
            Assert.True(Run(game, new TransferResourcesOrder(source, target, "material", 30), shown));
            Assert.Equal(10, source.Resources.GetValue("material"));
            Assert.Equal(70, target.Resources.GetValue("material"));

            // The source now holds only 10, so a second transfer of 30 is refused and nothing
            // moves.
            Assert.False(Run(game, new TransferResourcesOrder(source, target, "material", 30), shown));
            Assert.Equal(10, source.Resources.GetValue("material"));
        }

        [Fact]
        public void AnAircraftPaysFuelAtItsTurnEndAndFallsWithoutFuel()
        {
            var game = StartedGame(@"<unit id=""9"" template=""fighter"" team=""1"" x=""2"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);

            // Ending team 1's turn charges the fighter's fuel; with only 10 it falls, leaving both
            // the unit table and the map.
            Assert.True(Run(game, new PlayerOrder(game.Processor, PlayerOrder.ActionType.EndTurn), shown));

            Assert.Null(game.Units.GetUnit(9));
            Assert.Null(game.Map.Units[new Hex(2, 3)]);
        }

        [Fact]
        public void ASleepOrderTogglesSleepUntilTheTurnEnds()
        {
            var game = StartedGame(Tank1);
            var shown = ShowOrders(game);
            var actions = game.Units.GetUnit(1).Modules.FindFirst<ActionModule>();

            Assert.True(Run(game, new SleepOrder(game.Units.GetUnit(1)), shown));
            Assert.True(actions.IsSleeping);
            // Sleep holds until the turn ends, and the EndTurn order clears it.
            Assert.True(Run(game, new PlayerOrder(game.Processor, PlayerOrder.ActionType.EndTurn), shown));
            Assert.False(actions.IsSleeping);
        }

        [Fact]
        public void AUnitEffectDestroysTheUnitAndAnUnknownEffectIsRefused()
        {
            var game = StartedGame(Tank1);
            var shown = ShowOrders(game);
            Unit tank = game.Units.GetUnit(1);

            // An effect name the game does not know is refused, and "destruction" removes the
            // unit.
            Assert.False(Run(game, new UnitEffectOrder(tank, "none", null), shown));
            Assert.True(Run(game, new UnitEffectOrder(tank, "destruction", null), shown));
            Assert.Null(game.Units.GetUnit(1));
        }

        [Fact]
        public void ACoupledEngineDragsItsWagonAlongTheRails()
        {
            // Both train units stand on the rails of column 6, the engine on (6,2) with the wagon
            // behind it on (6,3).
            var game = StartedGame(@"<unit id=""30"" template=""trainengine"" team=""1"" x=""6"" y=""2"" direction=""North""/>
<unit id=""31"" template=""trainwagon"" team=""1"" x=""6"" y=""3"" direction=""North""/>", true);
            var shown = ShowOrders(game);
            Unit engine = game.Units.GetUnit(30), wagon = game.Units.GetUnit(31);

            // After coupling, the wagon is the engine's back unit.
            Assert.True(Run(game, new CoupleUnitOrder(engine, wagon), shown));
            Assert.Equal(wagon, engine.Modules.FindFirst<HitchModule>().BackCoupledUnit);
            // (5,0) lies off the rails, and the engine moves only on the rails' move cost id 4, so
            // no path exists.
            Assert.Empty(engine.Modules.FindFirst<MovementModule>().FindPath(new Hex(5, 0)));

            var path = engine.Modules.FindFirst<MovementModule>().FindPath(new Hex(6, 0)).ToList();
            Assert.True(Run(game, new MoveOrder(engine, path), shown));
            Assert.Equal(new Hex(6, 0), engine.Placement.Position);
            // The wagon follows one field behind the engine, taking (6,1) when the engine reaches
            // (6,0).
            Assert.Equal(new Hex(6, 1), wagon.Placement.Position);
        }

        [Fact]
        public void AnOrbitalDropPlacesTheSquadWithoutActionsLeft()
        {
            var game = StartedGame(Tank1);
            // Create makes the infantry for team 1 without placing it on the map; the drop below
            // places it.
            Unit dropped = game.Units.Create("infantry", 1);

            // No order or dispatch is involved: the ability places the squad directly.
            game.Abilities.RequestOrbitalSupport(new List<OrbitalSupportUnit> { new OrbitalSupportUnit(dropped, new Hex(2, 2), SegmentDirection.North) });

            Assert.Equal(dropped, game.Map.Units[new Hex(2, 2)]);
            Assert.True(dropped.Displayed);
            Assert.False(dropped.IsActive());
            // The ability counts this as one orbital support call.
            Assert.Equal(1, game.Abilities.OrbitalSupportCount);
        }

        [Fact]
        public void TheTouchMoveOutModeUnloadsOnTheSecondTapOfAField()
        {
            var game = StartedGame(@"<unit id=""3"" template=""carrier"" team=""1"" x=""4"" y=""3"" direction=""North""/>
<unit id=""4"" template=""infantry"" team=""1"" x=""3"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit carrier = game.Units.GetUnit(3), cargo = game.Units.GetUnit(4);
            var container = carrier.Modules.FindFirst<ContainerModule>();
            // The cargo is first loaded by moving it onto the carrier's field, which the move-out
            // mode then starts from.
            Assert.True(Run(game, new MoveOrder(cargo, cargo.Modules.FindFirst<MovementModule>().FindPath(carrier.Placement.Position).ToList()), shown));
            GameApplication.Instance.Input.startInputMode(new GalsaNia.BW.Game.Core.Input.Touch.MoveOutUnitInputMode(cargo, carrier, game.Map));
            Hex outside = new Hex(4, 4);

            // The first tap on (4,4) only picks the field, and the cargo stays loaded.
            Tap(outside);
            Dispatch(game, shown);
            Assert.True(container.HasLoaded(cargo));
            // A second tap on the same field unloads the cargo there.
            Tap(outside);
            Dispatch(game, shown);
            Assert.False(container.HasLoaded(cargo));
            Assert.Equal(cargo, game.Map.Units[outside]);
        }

        [Fact]
        public void TheLayMineModeLaysOnlyOnADeployField()
        {
            var game = StartedGame(@"<unit id=""6"" template=""minelayer"" team=""1"" x=""3"" y=""3"" direction=""North""/>");
            var shown = ShowOrders(game);
            Unit layer = game.Units.GetUnit(6);
            // The minelayer has exactly one deploy field, (3,4).
            Hex field = layer.Modules.FindFirst<MineLayerModule>().DeployHexes.Single();
            GameApplication.Instance.Input.startInputMode(new LayMineInputMode(layer, game.Map));

            // (5,5) is not a deploy field, so nothing is laid there.
            Tap(new Hex(5, 5));
            Dispatch(game, shown);
            Assert.Null(game.Map.Units[new Hex(5, 5)]);
            // A click off the map after hovering the deploy field lays nothing.
            GameApplication.Instance.Input.injectMouseOverHex(field);
            Tap(null);
            Dispatch(game, shown);
            // The mine count of 1 shows nothing was laid by the off-map click.
            Assert.Equal(1, layer.Resources.GetValue("mines"));
            // A tap on the deploy field lays the mine and uses up the last one.
            Tap(field);
            Dispatch(game, shown);
            Assert.Equal("mine", game.Map.Units[field].Template.Name);
            Assert.Equal(0, layer.Resources.GetValue("mines"));
        }
    }
}
