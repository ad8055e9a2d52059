// "--abilities": starts the Abilities map as PlayMap does and runs each unit ability once through the
// game's input modes and orders, as a player's taps and buttons would, logging each result and one
// refusal by the game's own check.
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Input;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Missions.Abilities;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Weapons;
using UnityEngine;

public static partial class Program
{
    private static void Abilities()
    {
        MapDescriptor map = FindMap("Abilities");
        if (map == null)
            return;
        StartMap(map, 0, 0);
        var game = _app.Game;
        Unit tank = U(1), builder = U(10), inf2 = U(2), inf3 = U(3), inf4 = U(4), builder2 = U(11), layer = U(12);
        Unit fighter = U(20), fighter2 = U(21), engine = U(30), wagon = U(31), depot = U(40), enemyLayer = U(41);
        var container = builder.Modules.FindFirst<ContainerModule>();

        // Produce: the builder's build menu.
        Console.WriteLine("Produce: " + Run(new ProduceUnitOrder(builder, "infantrybot")) + ", built "
            + string.Join(",", container.GetLoadedUnits().Select(each => each.Id + " " + U(each.Id).Template.Name))
            + ", material left " + builder.Resources.GetValue("material"));
        Console.WriteLine("Produce again with " + builder.Resources.GetValue("material") + " material: "
            + Refused(Run(new ProduceUnitOrder(builder, "infantrybot"))));

        // Load: the infantry moves onto the carrier; the full carrier's field is no end of a path.
        Console.WriteLine("Load unit 2 into the builder: moved " + MoveTo(inf2, builder.Placement.Position) + ", loaded " + container.HasLoaded(inf2));
        Console.WriteLine("Load unit 3 into the full builder: " + Refused(Run(new MoveOrder(inf3, new List<Hex> { builder.Placement.Position }))) + ", unit 3 stays at " + inf3.Placement.Position);

        // Move out: the unload button starts MoveOutUnitInputMode; a tap on a blocked field queues nothing.
        _app.Input.startInputMode(new MoveOutUnitInputMode(inf2, builder, game.Map));
        Tap(tank.Placement.Position);
        Wait();
        Console.WriteLine("Move out onto the tank's field " + tank.Placement.Position + ": " + Refused(!container.HasLoaded(inf2)));
        _app.Input.startInputMode(new MoveOutUnitInputMode(inf2, builder, game.Map));
        Hex outside = Free(builder.Placement.Position, inf2);
        Tap(outside);
        Wait();
        Console.WriteLine("Move out (MoveOutUnitInputMode) to " + outside + ": unit 2 at " + inf2.Placement.Position + ", loaded " + container.HasLoaded(inf2));
        Console.WriteLine("Load unit 3: moved " + MoveTo(inf3, builder.Placement.Position) + ", loaded " + container.HasLoaded(inf3));
        _app.Input.startInputMode(new GalsaNia.BW.Game.Core.Input.Touch.MoveOutUnitInputMode(inf3, builder, game.Map));
        outside = Free(builder.Placement.Position, inf3);
        Tap(outside);
        Tap(outside);
        Wait();
        Console.WriteLine("Move out (Touch.MoveOutUnitInputMode, two taps) to " + outside + ": unit 3 at " + inf3.Placement.Position);

        // Repair, then a refused second repair of the undamaged tank.
        Console.WriteLine("Repair tank: hit points " + Health(tank) + " -> " + (Run(new UnitInteractOrder(builder, tank)) ? Health(tank) : "refused"));
        // Demine: the builder's demine tool clears the enemy mine next to it; on the tank, no mine, the tool refuses.
        Unit enemyMine = U(42);
        Hex mined = enemyMine.Placement.Position;
        Console.WriteLine("Demine the team " + enemyMine.Team + " mine at " + mined + ": " + Run(new UnitInteractOrder(builder, enemyMine))
            + ", on its field now " + Name(game.Map.Units[mined]) + ", mine in the game " + (U(42) != null));
        var demine = builder.Modules.FindFirst<InteractModule>().Tools.GetActiveToolOfType<DemineAndRemoveTool>().First().CanBeUsedOn(builder, tank, builder.Resources, true);
        Console.WriteLine("Demine tool on the tank: " + Refused(demine.Possible) + ", " + demine.Reason);
        // Mode: the second builder deploys; its aura sets the movement points.
        var modes = builder2.Modules.FindFirst<ModeModule>();
        Console.WriteLine("Mode " + modes.CurrentModeName + " -> " + Run(new UnitInteractOrder(builder2, builder2)) + " " + modes.CurrentModeName
            + ", movementPoints " + builder2.Properties.Get("movementPoints"));
        Console.WriteLine("Mode switch again without the joker action: " + Refused(Run(new UnitInteractOrder(builder2, builder2))) + ", mode " + modes.CurrentModeName);
        // Conquer: the second builder's hacker tool on the enemy depot.
        Console.WriteLine("Conquer depot (team " + depot.Team + "): " + Run(new UnitInteractOrder(builder2, depot)) + ", team now " + depot.Team);
        Console.WriteLine("Repair again with the joker action used: " + Refused(Run(new UnitInteractOrder(builder, tank))));

        // Upgrade: the upgrade screen of the tank.
        var experience = tank.Modules.FindFirst<ExperienceModule>();
        Console.WriteLine("Upgrade attackpower25 before its prerequisite: " + Refused(Run(new UpgradeOrder(tank, "attackpower25"))));
        Console.WriteLine("Upgrade armor25: " + Run(new UpgradeOrder(tank, "armor25")) + ", armor " + tank.Properties.Get("armor")
            + ", open upgrades " + experience.OpenUpgradesCounter);

        // Resources: the builder refuels a fighter; the other fighter hands its fuel over.
        Console.WriteLine("Transfer 20 fuel builder -> fighter 20: " + Run(new TransferResourcesOrder(builder, fighter, "fuel", 20))
            + ", fuel now " + builder.Resources.GetValue("fuel") + " / " + fighter.Resources.GetValue("fuel"));
        Console.WriteLine("Transfer 30 fuel fighter 21 -> builder: " + Run(new TransferResourcesOrder(fighter2, builder, "fuel", 30))
            + ", fuel now " + fighter2.Resources.GetValue("fuel") + " / " + builder.Resources.GetValue("fuel"));
        Console.WriteLine("Transfer 100 fuel the builder lacks: " + Refused(Run(new TransferResourcesOrder(builder, fighter, "fuel", 100))));

        // Trains: couple the engine to its wagon, drive the one-way (forward) reach along the rails, uncouple;
        // forward runs from the train's first car, the end with the higher id (here the wagon, so south).
        var hitch = engine.Modules.FindFirst<HitchModule>();
        Console.WriteLine("Couple engine to the mine layer: " + Refused(Run(new CoupleUnitOrder(engine, layer))));
        Console.WriteLine("Couple engine to wagon: " + Run(new CoupleUnitOrder(engine, wagon)) + ", back coupled " + (hitch.BackCoupledUnit == wagon));
        var rails = engine.Modules.FindFirst<TrainMovementModule>();
        Hex goal = rails.FindOnewayReachableFields().Select(node => node.Field).OrderBy(field => field.Y).FirstOrDefault();
        Console.WriteLine("Train moves to " + goal + ": " + Move(engine, goal) + ", engine at " + engine.Placement.Position + ", wagon at " + wagon.Placement.Position);
        Console.WriteLine("Uncouple: " + Run(new CoupleUnitOrder(engine, wagon)) + ", back coupled " + hitch.IsBackCoupled);

        // Sleep, then a unit effect.
        var actions = inf4.Modules.FindFirst<ActionModule>();
        Console.WriteLine("Sleep unit 4: " + Run(new SleepOrder(inf4)) + ", sleeping " + actions.IsSleeping);
        Console.WriteLine("Unit effect 'none' on unit 4: " + Refused(Run(new UnitEffectOrder(inf4, "none", null))));
        Console.WriteLine("Unit effect 'destruction' on unit 4: " + Run(new UnitEffectOrder(inf4, "destruction", null)) + ", on map " + inf4.Placement.IsOnMap);

        // Mines: the lay-mine button starts the touch mode; two taps lay it.
        _app.Input.startInputMode(new GalsaNia.BW.Game.Core.Input.Touch.LayMineInputMode(layer, game.Map));
        Hex mineField = layer.Modules.FindFirst<MineLayerModule>().DeployHexes.First();
        Tap(mineField);
        Tap(mineField);
        Wait();
        Console.WriteLine("Lay mine (Touch.LayMineInputMode) at " + mineField + ": " + Name(game.Map.Units[mineField]) + ", mines left "
            + layer.Resources.GetValue("mines"));

        EndTurn();
        Console.WriteLine("Aircraft after team 1's turn: fighter 20 fuel " + fighter.Resources.GetValue("fuel") + ", fighter 21 on map "
            + fighter2.Placement.IsOnMap);

        // Team 2 lays a mine with the mouse mode in front of the tank; the mine is hidden for team 1.
        _app.Input.startInputMode(new LayMineInputMode(enemyLayer, game.Map));
        Hex trap = enemyLayer.Modules.FindFirst<MineLayerModule>().DeployHexes.First();
        Tap(trap);
        Wait();
        Unit mine = game.Map.Units[trap];
        Console.WriteLine("Team 2 lays mine (LayMineInputMode) at " + trap + ": " + Name(mine) + ", hidden for team 1 "
            + (mine != null && mine.IsHiddenFor(1)));
        EndTurn();

        Console.WriteLine("Tank moves onto " + trap + ": " + MoveTo(tank, trap) + ", tank at " + tank.Placement.Position + ", hit points "
            + Health(tank) + ", mine left " + (mine != null && game.Units.GetUnit(mine.Id) != null));

        // Orbital support: the ability's mode; two taps on a field a land unit reaches drop the squad.
        int before = game.Units.GetUnitsOfTeam(1).Count();
        _app.Input.startInputMode(new OrbitalSupportInputModeTouch(game, 1));
        Hex drop = builder.Modules.FindFirst<MovementModule>().FindReachableFields().First(field => game.Map.Units[field] == null);
        Tap(drop);
        Tap(drop);
        Wait();
        _app.Input.StopInputMode();
        Console.WriteLine("Orbital drop at " + drop + ": " + (game.Units.GetUnitsOfTeam(1).Count() - before) + " units dropped, "
            + game.Abilities.OrbitalSupportCount + " support calls");

        // The map's trigger extracts unit 2 to orbit when team 2's turn of round 2 starts.
        Unit extracted = U(2);
        EndTurn();
        // The drop ship lands, takes the unit and leaves.
        for (int i = 0; i < 1200 && extracted.Placement.IsOnMap; i++)
            Engine.RunFrame(1 / 60f);
        Console.WriteLine("Orbital extraction of unit 2 at team 2's turn: on map " + extracted.Placement.IsOnMap
            + ", in the game " + (U(2) != null));
    }

    private static Unit U(int id)
    {
        return _app.Game.Units.GetUnit(id);
    }

    private static string Name(Unit unit)
    {
        return unit == null ? "nothing" : "unit " + unit.Id + " " + unit.Template.Name;
    }

    private static string Refused(bool result)
    {
        return result ? "NOT refused" : "refused";
    }

    // A free field next to the carrier that the cargo reaches from it.
    private static Hex Free(Hex carrier, Unit cargo)
    {
        var reachable = cargo.Modules.FindFirst<MovementModule>().FindReachableFields(carrier);
        return carrier.Neighbours.First(field => reachable.Contains(field) && _app.Game.Map.Units[field] == null);
    }

    // The order as a button gives it: into the input's queue, run until the units are idle.
    private static bool Run(Order order)
    {
        bool result = false;
        EventHandler<OrderEventArgs> dispatched = (sender, e) => { if (e.Order == order) result = e.Success; };
        _app.Game.OrderDispatcher.OnOrderDispatched += dispatched;
        _app.Input.InjectOrder(order);
        Wait();
        _app.Game.OrderDispatcher.OnOrderDispatched -= dispatched;
        return result;
    }

    // The move as the input mode gives it: none when the game finds no path to the field.
    private static bool MoveTo(Unit unit, Hex field)
    {
        var path = unit.Modules.FindFirst<MovementModule>().FindPath(field).ToList();
        if (path.Count == 0)
            Console.WriteLine("No path for unit " + unit.Id + " to " + field);
        return path.Count > 0 && Run(new MoveOrder(unit, path));
    }

    // The unit is tapped, then the field: the default input mode moves it there.
    private static bool Move(Unit unit, Hex field)
    {
        Hex from = unit.Placement.IsOnMap ? unit.Placement.Position : null;
        _app.Game.Map.SelectHex(unit.Placement.Position);
        Tap(field);
        Wait();
        return from != null && (!unit.Placement.IsOnMap || unit.Placement.Position != from);
    }

    private static void Wait()
    {
        Engine.RunFrame(1 / 60f);
        for (int i = 0; i < 600 && (!_app.Game.OrderDispatcher.IsEmpty || _app.Game.Units.AnyUnitsBusy); i++)
            Engine.RunFrame(1 / 60f);
        if (!_app.Game.OrderDispatcher.IsEmpty || _app.Game.Units.AnyUnitsBusy)
            Console.WriteLine("An order is still pending after 600 frames");
    }

    private static void EndTurn()
    {
        var processor = _app.Game.Processor;
        Console.WriteLine("Team " + processor.CurrentPlayer.Team + " ends its turn");
        _app.Input.InjectOrder(new PlayerOrder(processor, PlayerOrder.ActionType.EndTurn));
        _app.Input.InjectOrder(new PlayerOrder(processor, PlayerOrder.ActionType.BeginTurn));
        Wait();
        Console.WriteLine("Round " + processor.CurrentRound + ", team " + processor.CurrentPlayer.Team + " plays");
    }
}
