// The host's part of the game: what the engine and the menus would do. It sets the data paths,
// makes the Starter object, builds the game scene's objects and runs frames; its arguments stand
// for the player's menu picks and go through the game's own calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalsaNia.BW.Game;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Input;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;

public static partial class Program
{
    /// <summary>
    /// Set once in Main after the Starter's init; every other method reads the game, input and
    /// managers through it.
    /// </summary>
    private static GameApplication _app;
    /// <summary>
    /// Keys without the leading "--"; a flag given without a value maps to "".
    /// </summary>
    private static Dictionary<string, string> _args;

    /// <summary>
    /// The order of the argument checks matters. Language, profile and settings are applied before
    /// any map starts. The notification and trigger loggers attach before the first game starts.
    /// The play steps then run in a fixed order, each on whatever game the previous one left.
    /// </summary>
    public static int Main(string[] argv)
    {
        _args = ParseArguments(argv);
        // --assets wins; otherwise FindAssets looks for a folder holding Assets/StreamingAssets.
        Application.dataPath = Arg("assets", FindAssets());
        // Persistent data defaults to a "game-host" folder under the system temp path.
        Application.persistentDataPath = Arg("persistent", Path.Combine(Path.GetTempPath(), "game-host"));
        Console.WriteLine("Data: " + Application.dataPath + ", persistent: " + Application.persistentDataPath);

        // Adding the Starter component lets the engine's frames initialize the application. Up to
        // 60 frames run until both Instance and its StateHandler exist.
        new GameObject("Starter").AddComponent<Starter>();
        for (int i = 0; i < 60 && (GameApplication.Instance == null || GameApplication.Instance.StateHandler == null); i++)
            Engine.RunFrame(1 / 60f);
        _app = GameApplication.Instance;
        // Exit code 1 when init didn't produce an application with a state handler within those
        // frames.
        if (_app == null || _app.StateHandler == null)
        {
            Console.WriteLine("The start did not get through Init");
            return 1;
        }
        Console.WriteLine("Init done: " + _app.MapRepository.GetType().Name + " ready, state " + _app.StateHandler.CurrentState);

        if (_args.ContainsKey("language")) _app.I18n.Init(_args["language"]);
        if (_args.ContainsKey("profile")) Profile(_args["profile"]);
        if (_args.ContainsKey("setting")) ChangeSettings(_args["setting"]);
        if (_args.ContainsKey("list-maps")) ListMaps();
        if (_args.ContainsKey("notifications")) Notifications();
        if (_args.ContainsKey("log-triggers")) LogTriggers();
        if (_args.ContainsKey("campaign")) Campaign();
        // A map given with --map is played here. It also makes Campaign only list the campaigns
        // and not play them.
        if (_args.ContainsKey("map")) PlayMap(FindMap(_args["map"]), 0, 0);
        if (_args.ContainsKey("keys")) PressKeys(_args["keys"]);
        if (_args.ContainsKey("popup")) Popup(_args["popup"]);
        if (_args.ContainsKey("dump-view")) DumpView();
        if (_args.ContainsKey("saves")) ListSaves();
        if (_args.ContainsKey("load")) LoadGame(_args["load"]);
        if (_args.ContainsKey("online")) Online(_args["online"]);
        if (_args.ContainsKey("abilities")) Abilities();
        if (_args.ContainsKey("restart")) Restart();
        // "--random" alone falls back to the map matching "Demo".
        if (_args.ContainsKey("random")) RandomMap(FindMap(Arg("random", "Demo")));
        if (_args.ContainsKey("map-data")) MapDataByGuid(_args["map-data"]);
        if (_args.ContainsKey("help-entries")) HelpEntries();
        if (_args.ContainsKey("highscores")) HighScores();
        if (_args.ContainsKey("translate")) Translate(_args["translate"]);

        // Runs 60 more frames unless --frames says otherwise, so the scene keeps updating after
        // the chosen steps.
        Frames(int.Parse(Arg("frames", "60")));
        Console.WriteLine("Stopped after frame " + Time.frameCount);
        return 0;
    }

    /// <summary>
    /// Only tokens starting with "--" become keys, and the next token is taken as the value unless
    /// it also starts with "--". Example: "--map Demo --turns 2 --abilities" gives map=Demo,
    /// turns=2, abilities="". Stray tokens are skipped, and a repeated key keeps its last value.
    /// </summary>
    private static Dictionary<string, string> ParseArguments(string[] argv)
    {
        var result = new Dictionary<string, string>();
        for (int i = 0; i < argv.Length; i++)
        {
            if (!argv[i].StartsWith("--")) continue;
            bool hasValue = i + 1 < argv.Length && !argv[i + 1].StartsWith("--");
            result[argv[i].Substring(2)] = hasValue ? argv[++i] : "";
        }
        return result;
    }

    /// <summary>
    /// An empty value counts as absent. So "--turns" with no number gives the default, just like
    /// leaving it out.
    /// </summary>
    private static string Arg(string name, string standard)
    {
        return _args.ContainsKey(name) && _args[name] != "" ? _args[name] : standard;
    }

    // The repository's Assets folder: the working folder's, or the nearest above this program.
    private static string FindAssets()
    {
        // The working directory and its parents are searched first, then the program's base
        // directory and its parents; the first match wins.
        foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
            {
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets", "StreamingAssets")))
                    return Path.Combine(dir.FullName, "Assets");
            }
        }
        // With no match, a relative "Assets" path is used.
        return "Assets";
    }

    private static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
            Engine.RunFrame(1 / 60f);
    }

    /// <summary>
    /// Collects the maps the repository reports through OnMapsRefreshed while GetMaps runs. The
    /// handler is removed right after, so only maps reported within that call end up in the list.
    /// </summary>
    private static List<MapDescriptor> Maps(MapClassification classification)
    {
        var maps = new List<MapDescriptor>();
        EventHandler<MapRefreshEventArgs> collect = (sender, e) => maps.AddRange(e.Maps);
        _app.MapRepository.OnMapsRefreshed += collect;
        _app.MapRepository.GetMaps(classification);
        _app.MapRepository.OnMapsRefreshed -= collect;
        return maps;
    }

    private static void ListMaps()
    {
        foreach (var classification in new[] { MapClassification.Official, MapClassification.OfficialChallenge })
        {
            foreach (var map in Maps(classification))
                Console.WriteLine(classification + ": " + _app.I18n.Translate(map.DisplayName) + " (" + map.Players.Length
                    + " players, " + map.Uid + ")");
        }
    }

    /// <summary>
    /// Case-insensitive substring match on either the raw DisplayName key or its translation.
    /// Official maps are searched before challenge maps, and the first match wins; "demo" would
    /// match any name containing "Demo".
    /// </summary>
    private static MapDescriptor FindMap(string name)
    {
        var map = Maps(MapClassification.Official).Concat(Maps(MapClassification.OfficialChallenge)).FirstOrDefault(each =>
            each.DisplayName.IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0
            || _app.I18n.Translate(each.DisplayName).IndexOf(name, StringComparison.OrdinalIgnoreCase) >= 0);
        if (map == null)
            Console.WriteLine("No map named " + name);
        return map;
    }

    // The profile menu: "--profile email@host" signs the profile with that email and saves it;
    // the profile is then read back from its file.
    private static void Profile(string email)
    {
        // A bare "--profile" (empty email) only reads the profile back and changes nothing.
        if (email != "")
        {
            _app.Profiles.CurrentProfile.LastEmail = email;
            _app.Profiles.SaveProfile();
        }
        _app.Profiles.LoadProfile();
        Console.WriteLine("Profile in " + _app.Profiles.ProfilesPath + ": email " + _app.Profiles.CurrentProfile.LastEmail
            + ", unlocked help entries " + string.Join(",", _app.HelpManager.GetUnlockedTutorialEntries().Select(each => each.TutorialID)));
    }

    /// <summary>
    /// Lists every campaign's nodes with their lock state. Only the first campaign is played, and
    /// only when no --map was given.
    /// </summary>
    private static void Campaign()
    {
        foreach (var campaign in _app.CampaignManager.Campaigns)
        {
            Console.WriteLine("Campaign " + campaign.CampaignId + ": " + _app.I18n.Translate(campaign.CampaignName) + ", nodes "
                + string.Join(", ", campaign.Nodes.Select(node => node.Key + " " + node.Value.GetType().Name
                + (_app.CampaignManager.IsUnlocked(campaign.CampaignId, node.Key) ? "" : " (locked)"))));
        }
        var first = _app.CampaignManager.Campaigns.FirstOrDefault();
        if (first == null || _args.ContainsKey("map"))
            return;
        // The player plays the unlocked nodes in order: a map for --turns turns, a video or cutscene in its scene.
        foreach (var node in first.Nodes.OrderBy(each => each.Key).TakeWhile(each => _app.CampaignManager.IsUnlocked(first.CampaignId, each.Key)))
        {
            // A map node plays through PlayMap, looked up by its MapGuid. An intermission node
            // uses its video or cutscene id as the scene name.
            if (node.Value is CampaignMap)
                PlayMap(_app.MapRepository.GetMapByGuid(((CampaignMap)node.Value).MapGuid), first.CampaignId, node.Key);
            else if (node.Value is CampaignIntermission)
                PlayIntermission(first.CampaignId, node.Key, node.Value is CampaignVideo ? ((CampaignVideo)node.Value).VideoId : ((CampaignCutscene)node.Value).CutsceneId);
            Console.WriteLine("Campaign node " + node.Key + " played, state " + _app.StateHandler.CurrentState + ", unlocked nodes " + Unlocked(first));
        }
        // Reading the profile back shows whether the unlocks were saved to its file.
        _app.Profiles.LoadProfile();
        Console.WriteLine("Profile read back from " + _app.Profiles.ProfilesPath + ": campaign " + first.CampaignId + ", unlocked nodes " + Unlocked(first));
    }

    private static string Unlocked(CampaignDescriptor campaign)
    {
        return string.Join(", ", campaign.Nodes.Keys.Where(id => _app.CampaignManager.IsUnlocked(campaign.CampaignId, id)));
    }

    // A video or cutscene node: the campaign menu loads its scene, which holds the cutscene camera
    // and the CutsceneComponent that plays it; frames run until the scene is left, then it unloads.
    private static void PlayIntermission(int campaignId, int campaignNodeId, string scene)
    {
        // Attached only for this intermission and removed after the frame loop, so completions are
        // logged only while its scene runs.
        EventHandler<CutsceneEventArgs> completed = (sender, e) => Console.WriteLine("Cutscene " + e.CutsceneName + " completed");
        _app.CampaignManager.OnCutsceneCompleted += completed;
        // The campaign and node ids are set before the scene loads, so the state handler knows
        // which node the scene belongs to.
        _app.StateHandler.CampaignId = campaignId;
        _app.StateHandler.CampaignNodeId = campaignNodeId;
        _app.StateHandler.LoadCustomScene(scene);
        var camera = new GameObject("Cutscene Camera");
        var glide = camera.AddComponent<CutSceneCamera>();
        glide.Target = new GameObject("Cutscene Target").transform;
        glide.Target.position = new Vector3(0, 10, 20);
        glide.Speed = 10;
        var cutscene = Add<CutsceneComponent>("Cutscene");
        int frames = 0;
        // Runs at most 600 frames while the state still equals the scene name; leaving the scene
        // ends the loop early.
        for (; frames < 600 && _app.StateHandler.CurrentState == scene; frames++)
            Engine.RunFrame(1 / 60f);
        _app.CampaignManager.OnCutsceneCompleted -= completed;
        Console.WriteLine("Scene " + scene + " (campaign node " + campaignNodeId + ") played " + frames + " frames, PlayCutscenes "
            + _app.Settings.GetBool("PlayCutscenes").Value + "; state " + _app.StateHandler.CurrentState);
        UnityEngine.Object.Destroy(camera);
        UnityEngine.Object.Destroy(cutscene.gameObject);
    }

    private static void PlayMap(MapDescriptor map, int campaignId, int campaignNodeId)
    {
        if (map == null)
            return;
        StartMap(map, campaignId, campaignNodeId);
        PlayTurns(int.Parse(Arg("turns", "3")));
    }

    /// <summary>
    /// Waits without a frame limit for the map data callback, then starts the game with one player
    /// per map slot, named "Team N". Then the scene is built, loading is awaited, and the process
    /// exits if the game isn't running.
    /// </summary>
    private static void StartMap(MapDescriptor map, int campaignId, int campaignNodeId)
    {
        MapData data = null;
        _app.MapRepository.GetMapDataByGuid(map.Uid, loaded => data = loaded);
        while (data == null)
            Engine.RunFrame(1 / 60f);
        var players = map.Players.Select(each => new Player(each.Team, each.PlayerType) { Name = "Team " + each.Team }).ToList();
        _app.StateHandler.StartGame(data.Data, players, campaignId, campaignNodeId, map.Uid);
        BuildScene();
        WaitForLoading();
        EndUnlessRunning(true, "Starting " + _app.I18n.Translate(map.DisplayName));
        Console.WriteLine("Started " + _app.I18n.Translate(map.DisplayName) + ": " + _app.Game.Units.GetUnits().Count() + " units");
    }

    // The game scene's objects, as the engine loads them after a start: the components register
    // themselves with the application, and the game starts once they have initialized.
    private static void BuildScene()
    {
        // Once a tactical renderer is registered, the scene from an earlier start is reused, so
        // later starts add no duplicate objects.
        if (_app.Components.Find<TacticalRenderComponent>() != null)
            return;
        var cameraRoot = new GameObject("CameraRoot");
        var cameraObject = new GameObject("Main Camera") { tag = "MainCamera" };
        cameraObject.transform.parent = cameraRoot.transform;
        cameraObject.AddComponent<Camera>().orthographic = true;
        // The camera distance curve runs from 20 at key 0 to 80 at key 1.
        cameraObject.AddComponent<ManualCamMovement>().distCurve = new AnimationCurve(new Keyframe(0, 20), new Keyframe(1, 80));
        Add<TerrainRenderComponent>("Terrain").groundMaterial = Mat("BW/Terrain/Ground");
        Add<BridgeRenderComponent>("Bridges");
        var tactical = Add<TacticalRenderComponent>("Tactical");
        tactical.Material = Mat("BW/Tactical");
        var streets = Add<StreetRenderComponent>("Streets");
        streets.Materials = new[] { Mat("BW/Street") };
        streets.TrackMaterials = new[] { Mat("BW/Track") };
        // The street renderer gets the tactical renderer built just above, so the tactical
        // component has to exist first.
        streets.TacticalRender = tactical;
        var fog = Add<VisibilityRenderComponent>("Visibility");
        fog.InvisibleMaterial = Mat("BW/Fog");
        fog.UndiscoveredMaterial = Mat("BW/Undiscovered");
        var hud = new GameObject("HUD");
        hud.AddComponent<AbstractIngameUnitUI>();
        var units = Add<UnitManagerComponent>("Units");
        units.UnitHUDPrefab = hud;
        units.HUDParent = new GameObject("HUDs").transform;
        units.CorpseNode = new GameObject("Corpses").transform;
        Add<MapObjectManagerComponent>("MapObjects").DummyPrefab = new GameObject("Dummy");
        BuildSceneView(cameraObject.GetComponent<Camera>());
    }

    private static void WaitForLoading()
    {
        // Waits at most 30 frames for loading. Components still pending afterwards are only
        // reported, not awaited.
        for (int i = 0; i < 30 && _app.StateHandler.Loading; i++)
            Engine.RunFrame(1 / 60f);
        foreach (var component in _app.Components.Pending)
            Console.WriteLine("Scene component not ready: " + component.GetType().Name);
    }

    // The state handler took the start and runs the game; else the start failed, and the host ends there.
    private static void EndUnlessRunning(bool taken, string start)
    {
        // Passes only when the start was taken, the state is "Game" and nothing is loading.
        // Anything else ends the whole process with code 1.
        if (taken && _app.StateHandler.CurrentState == "Game" && !_app.StateHandler.Loading)
            return;
        Console.WriteLine(start + " failed: " + (taken ? "the game is not running (state " + _app.StateHandler.CurrentState + ")" : "the game refused it"));
        Environment.Exit(1);
    }

    private static T Add<T>(string name) where T : Component
    {
        return new GameObject(name).AddComponent<T>();
    }

    private static Material Mat(string shader)
    {
        return new Material(Shader.Find(shader));
    }

    // Plays until the human player has ended the given number of turns or the game ends; true when
    // the mission ended.
    private static bool PlayTurns(int turns)
    {
        // Returns true only when a mission end was seen during these turns.
        var processor = _app.Game.Processor;
        int played = 0;
        // The state handler leaves an ended mission's game only in its next frame.
        bool ended = false;
        // Set by the MissionEnded event, because the state stays "Game" until the next frame.
        EventHandler<GalsaNia.BW.Game.Core.Missions.MissionEndEventArgs> end = (sender, e) => ended = true;
        _app.Game.Mission.MissionEnded += end;
        // Bounded at 20000 frames. Frames where the AI plays, orders are queued or units are busy
        // are skipped, so those turns run on their own.
        for (int frame = 0; frame < 20000 && played < turns && _app.StateHandler.CurrentState == "Game"; frame++)
        {
            Engine.RunFrame(1 / 60f);
            Player player = processor.CurrentPlayer;
            if (ended || player == null || player.PlayerType != PlayerType.LocalHuman || !_app.Game.OrderDispatcher.IsEmpty
                || _app.Game.Units.AnyUnitsBusy)
                continue;
            Console.WriteLine("Round " + processor.CurrentRound + ", team " + player.Team + " plays");
            // Only on the first turn, and only for the team's first unit on the map.
            if (played == 0) MoveOutOfReach(_app.Game.Units.GetUnitsOfTeam(player.Team).FirstOrDefault(each => each.Placement.IsOnMap));
            // The ToList snapshot keeps the loop safe when units die or leave while earlier units
            // play; ended is checked before each unit.
            foreach (Unit unit in _app.Game.Units.GetUnitsOfTeam(player.Team).Where(each => each.Placement.IsOnMap).ToList())
                if (!ended) PlayUnit(unit);
            // A mission that ended during the turn has no turn to end.
            if (ended) break;
            played++;
            // The save happens after the last counted turn's moves and before its end-turn orders.
            if (played == turns && _args.ContainsKey("save"))
                Save(Arg("save", "host"));
            // The End Turn button: the turn ends and the next player's begins, as the AI's end does.
            _app.Input.InjectOrder(new PlayerOrder(processor, PlayerOrder.ActionType.EndTurn));
            // BeginTurn is queued right after EndTurn, so the next player's turn starts without
            // another button.
            _app.Input.InjectOrder(new PlayerOrder(processor, PlayerOrder.ActionType.BeginTurn));
            Console.WriteLine("Team " + player.Team + " ends its turn");
        }
        _app.Game.Mission.MissionEnded -= end;
        return ended;
    }

    // The player taps the unit, then an enemy it can attack, or else a mine layer's lay-mine button
    // and its first free deploy field, or else the reachable field nearest to an enemy; the player
    // sees no hidden enemy.
    private static void PlayUnit(Unit unit)
    {
        if (!unit.Placement.IsOnMap) return;
        _app.Game.Map.SelectHex(unit.Placement.Position);
        Console.WriteLine("Unit " + unit.Id + " (" + unit.Template.Name + ") selected: " + _app.Input.GetInputMode().GetType().Name);
        // Only enemies on the map that this unit's team can see count, for attacks and for the
        // move goal.
        var enemies = _app.Game.Units.GetUnitsOnMap().Where(each => each.Team != unit.Team && !each.IsHiddenFor(unit.Team)).ToList();
        var interact = unit.Modules.FindFirst<InteractModule>();
        // A unit without an interact module never attacks; otherwise the first enemy it can
        // interact with is the target.
        Unit target = enemies.FirstOrDefault(each => interact != null && interact.CanInteractWith(each).Possible);
        Hex from = unit.Placement.Position;
        var mines = unit.Modules.FindFirst<MineLayerModule>();
        // No deploy field when the unit lacks a mine layer module or has 0 mines; otherwise it is
        // the first free deploy field.
        Hex deploy = mines == null || unit.Resources.GetValue("mines") == 0 ? null : mines.DeployHexes.FirstOrDefault(hex => _app.Game.Map.Units[hex] == null);
        if (target != null)
        {
            Console.WriteLine("Unit " + unit.Id + " attacks unit " + target.Id + " at " + target.Placement.Position + ", hit points "
                + Health(target));
            Tap(target.Placement.Position);
        }
        else if (deploy != null)
        {
            _app.Input.startInputMode(new LayMineInputMode(unit, _app.Game.Map));
            Tap(deploy);
        }
        else if (enemies.Count > 0)
        {
            var movement = unit.Modules.FindFirst<MovementModule>();
            // A unit that cannot move gets an empty set, so no goal is found and it does nothing.
            var fields = movement == null || !movement.CanMove() ? new HashSet<Hex>() : movement.FindReachableFields();
            // Picks the free field whose distance to its nearest enemy is smallest. Example:
            // fields at distance 3 and 1 give the one at 1, and a tie keeps the field listed
            // first.
            var goal = fields.Where(hex => _app.Game.Map.Units[hex] == null)
                .OrderBy(hex => enemies.Min(enemy => hex.Distance(enemy.Placement.Position))).FirstOrDefault();
            if (goal == null) return;
            Console.WriteLine("Unit " + unit.Id + " moves " + from + " -> " + goal + " along "
                + string.Join(" ", movement.FindPath(goal)));
            Tap(goal);
        }
        // Waits up to 600 frames for the tapped action to finish before logging the result.
        for (int i = 0; i < 600 && (!_app.Game.OrderDispatcher.IsEmpty || _app.Game.Units.AnyUnitsBusy); i++)
            Engine.RunFrame(1 / 60f);
        if (target != null)
            Console.WriteLine("Unit " + target.Id + " hit points now " + Health(target));
        else if (deploy != null)
            Console.WriteLine("Unit " + unit.Id + " lays a mine at " + deploy + ": " + (_app.Game.Map.Units[deploy] == null ? "none"
                : "unit " + _app.Game.Map.Units[deploy].Id + " " + _app.Game.Map.Units[deploy].Template.Name + ", hidden " + _app.Game.Map.Units[deploy].IsHidden));
        else
            Console.WriteLine("Unit " + unit.Id + " now at " + unit.Placement.Position + ", hit points " + Health(unit));
    }

    /// <summary>
    /// Returns "none (destroyed)" without a health module, or when a unit is off the map with 0 hit
    /// points. A unit off the map with hit points left reads "N (off the map)".
    /// </summary>
    private static string Health(Unit unit)
    {
        var health = unit.Modules.FindFirst<HealthModule>();
        // A unit off the map that kept its hit points was taken away (e.g. into orbit), not destroyed.
        if (health == null || (!unit.Placement.IsOnMap && health.Hitpoints == 0))
            return "none (destroyed)";
        return health.Hitpoints + (unit.Placement.IsOnMap ? "" : " (off the map)");
    }

    /// <summary>
    /// Hovers the field, then releases the mouse with both select and interact set; the current
    /// input mode decides what the tap does.
    /// </summary>
    private static void Tap(Hex hex)
    {
        _app.Input.injectMouseOverHex(hex);
        _app.Input.injectMouseUp(InputManager.MouseFunction.SELECT | InputManager.MouseFunction.INTERACT);
    }
}
