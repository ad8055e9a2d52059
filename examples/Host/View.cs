// The host's part of a played game that is not the menus: the rest of the game scene's view
// components, the orders the players give as they run, the keys they press ("--keys"), and
// "--dump-view", what each view component has built.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Unity.Components;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Unity.Terrain;
using GalsaNia.BW.Game.Unity.Viewmodels;
using UnityEngine;

public static partial class Program
{
    // A window of the scene's UI: a message popup the window manager opens and closes.
    private class MessageWindow : PopupViewModel
    {
        /// <summary>
        /// The name passed to the base constructor is the one the window manager looks the window
        /// up by; PressKeys and DumpView open it with ShowDialog("message", ...) and DumpView reads
        /// it back with GetViewModel&lt;ViewModel&gt;("message").
        /// </summary>
        public MessageWindow() : base("message") { }
    }

    // The windows that the popup menu opens by name, blank: help, mission and the ingame menu.
    private class HelpWindow : ViewModel { public HelpWindow() : base("help_screen") { } }
    /// <summary>
    /// In Popup, a picked element whose Command is "OpenWindow" carries the window's name as its
    /// Parameter, and GetViewModel looks the window up by the name set here.
    /// </summary>
    private class MissionWindow : ViewModel { public MissionWindow() : base("mission_end") { } }
    private class MenuWindow : ViewModel { public MenuWindow() : base("ingame_menu") { } }

    // The game scene's other objects: highlights, seams, minimap with its camera, audio listener,
    // sound, music, activity focus, scrolling messages, popup menu, windows, render settings,
    // screenshot camera, clouds, the water plane.
    private static void BuildSceneView(Camera camera)
    {
        // The highlight component gets both materials. From the loop below, it also gets one
        // HighlightProperties entry, with Speed 10 and MaxDelay 1, for every HighlightType whose
        // name does not start with DEPLOYMENT. DumpView later reads this component's private job
        // lists by name.
        var highlights = Add<HighlightRenderComponent>("Highlights");
        highlights.OverlayMaterial = Mat("BW/Highlight");
        highlights.OutlineMaterial = Mat("BW/Outline");
        // Tiles for the types that the overlay texture has (the deployment zones have none).
        foreach (GalsaNia.BW.Game.Core.Highlights.HighlightType type in Enum.GetValues(typeof(GalsaNia.BW.Game.Core.Highlights.HighlightType)))
            if (!type.ToString().StartsWith("DEPLOYMENT")) highlights.HighlightProps.Add(new HighlightRenderComponent.HighlightProperties { Type = type, Speed = 10, MaxDelay = 1 });
        Add<SeamRenderComponent>("Seams");
        // The minimap gets two materials and a camera of its own, made by Add like the other scene
        // objects and separate from the main camera passed in.
        var minimap = Add<MinimapRenderComponent>("Minimap");
        minimap.Material = Mat("BW/Minimap");
        minimap.TerrainTexMaterial = Mat("BW/MinimapTexture");
        minimap.Camera = Add<Camera>("Minimap Camera");
        // Even the small Demo map gets the one-pixel-per-field texture.
        minimap.FastGroundThreshold = 1;
        Add<AudioListener>("AudioListener");
        // The sound manager is marked as in-game and holds both music clips. DumpView compares the
        // music component's clip and volume with the manager's private music source.
        var sound = Add<SoundManagerComponent>("Sound");
        sound.IsIngame = true;
        sound.Music = new List<AudioClip> { UnityEngine.Resources.Load<AudioClip>("sounds/music1"), UnityEngine.Resources.Load<AudioClip>("sounds/music2") };
        Add<BackgroundMusicComponent>("Music").MusicClip = UnityEngine.Resources.Load<AudioClip>("sounds/music1");
        Add<ActivityFocusComponent>("ActivityFocus").DoFocusCurrentSelected = true;
        Add<ScrollingMessageComponent>("ScrollingMessages");
        Add<UnitMouseOverComponent>("UnitMouseOver");
        Add<RenderSettingsComponent>("RenderSettings").mainCamera = camera;
        Add<StatsComponent>("Stats");
        Add<PopupMenuComponent>("PopupMenu");
        // The drop ship prefab is a fresh GameObject that carries only an Animation component.
        var dropShip = new GameObject("DropShip");
        dropShip.AddComponent<Animation>();
        Add<DropSquadComponent>("DropSquads").DropShipPrefab = dropShip;
        // The window manager's list holds the four view models. Popup checks IsVisible on them,
        // and DumpView checks IsDialogOpen.
        var windows = Add<WindowManagerComponent>("Windows");
        windows.Windows = new ViewModel[] { new GameObject("MessageWindow").AddComponent<MessageWindow>(), Add<HelpWindow>("HelpWindow"),
            Add<MissionWindow>("MissionWindow"), Add<MenuWindow>("MenuWindow") };
        // PressKeys snapshots the screenshot_*.png files before each key and prints any new file
        // that appears after it, so a key that triggers this component shows up there.
        camera.gameObject.AddComponent<ScreenshotComponent>().camera = camera;
        var clouds = new GameObject("Clouds");
        clouds.AddComponent<Projector>().material = Mat("BW/Clouds");
        clouds.AddComponent<CookieClouds>();
        var water = new GameObject("Water");
        // The water plane gets its material and is handed to the main camera's ManualCamMovement
        // as its water node.
        water.AddComponent<Renderer>().sharedMaterial = Mat("BW/Water");
        water.AddComponent<Water>();
        camera.GetComponent<ManualCamMovement>().waterNode = water;
        // LogOrder is attached to the OrderDispatcher of the game that is current at this call,
        // and from then on it receives every order that dispatcher sends.
        _app.Game.OrderDispatcher.OnOrderDispatched += LogOrder;
    }

    // The computer's orders as it gives them, and any order the game refuses.
    private static void LogOrder(object sender, OrderEventArgs e)
    {
        // Orders without an executer are ignored. The player is found by matching the unit's team.
        Unit unit = e.Order.Executer;
        Player player = unit == null ? null : _app.Game.Processor.GetPlayers().FirstOrDefault(each => each.Team == unit.Team);
        // A successful order is printed only when its team belongs to a LocalAI player, while a
        // refused order is always printed. For example, the human's accepted move stays silent,
        // but the same move refused is printed without the "AI: " prefix.
        if (unit == null || (e.Success && (player == null || player.PlayerType != PlayerType.LocalAI)))
            return;
        // A move prints its path's last field and then the whole path, and an interact order
        // prints its target unit's id. Any other order prints only its class name.
        string what = e.Order is MoveOrder ? "moves to " + ((MoveOrder)e.Order).MovePath.LastOrDefault() + " along "
                + string.Join(" ", ((MoveOrder)e.Order).MovePath)
            : e.Order is UnitInteractOrder ? "attacks unit " + ((UnitInteractOrder)e.Order).TargetUnit.Id
            : e.Order.GetType().Name;
        // For a refused order, the unit's current field is appended, so the line shows that it did
        // not move.
        Console.WriteLine((player != null && player.PlayerType == PlayerType.LocalAI ? "AI: " : "") + "unit " + unit.Id
            + " (" + unit.Template.Name + ") " + what + (e.Success ? "" : ": refused, the unit stays at " + unit.Placement.Position));
    }

    // The player drags the unit to a field beyond its reach; the game's own check refuses it.
    private static void MoveOutOfReach(Unit unit)
    {
        // FindReachableFields gives the fields this unit's movement module can reach now.
        if (unit == null) return;
        var movement = unit.Modules.FindFirst<GalsaNia.BW.Game.Core.Units.Modules.MovementModule>();
        var fields = movement.FindReachableFields();
        // The target is the free ground field outside that set that lies farthest from the unit.
        // First throws if every free field is reachable.
        Hex far = _app.Game.Map.Grounds.Keys.Where(hex => !fields.Contains(hex) && _app.Game.Map.Units[hex] == null)
            .OrderByDescending(hex => hex.Distance(unit.Placement.Position)).First();
        // The path in the input mode's form: the fields after the unit's own, up to the target.
        var path = new List<Hex>();
        // The path is built greedily. Each step goes to the neighbour nearest the target, and the
        // step is added after it is taken. For example, from A with the target two fields away,
        // the path becomes [B, target], which leaves out A as the input mode expects.
        for (Hex step = unit.Placement.Position; step != far; path.Add(step))
            step = step.Neighbours.OrderBy(hex => hex.Distance(far)).First();
        Console.WriteLine("Unit " + unit.Id + " tries " + unit.Placement.Position + " -> " + far + " (out of reach)");
        // After injecting the order, up to 60 frames run until the dispatcher is empty, so
        // LogOrder has printed the refusal before this method returns.
        _app.Input.InjectOrder(new MoveOrder(unit, path));
        for (int i = 0; i < 60 && !_app.Game.OrderDispatcher.IsEmpty; i++)
            Engine.RunFrame(1 / 60f);
    }

    // "--keys F3,F1,F2,PageUp:10": on the human's next turn the player presses the keys one after
    // the other, each for a frame or held for the frames given after the colon, and the view
    // settles for a second after each. A mouse button (Mouse0 to Mouse2) is held while the mouse
    // moves right; Escape answers the message window that the game shows.
    private static void PressKeys(string keys)
    {
        // The wait condition holds once the game state has left "Game", or once the local human is
        // on turn with no queued orders and no busy units.
        Until(() => _app.StateHandler.CurrentState != "Game" || (_app.Game.Processor.CurrentPlayer.PlayerType == PlayerType.LocalHuman
            && _app.Game.OrderDispatcher.IsEmpty && !_app.Game.Units.AnyUnitsBusy), 60);
        var camera = Camera.main;
        var tactical = _app.Components.Find<TacticalRenderComponent>();
        // Screenshots are looked for in the folder above Application.dataPath.
        string folder = Directory.GetParent(Application.dataPath).FullName;
        foreach (string each in keys.Split(','))
        {
            // Each entry is split at the colon, so "PageUp:10" gives the key PageUp and 10 frames.
            string[] press = each.Split(':');
            int frames = 1, button = 0;
            bool mouse = press[0].StartsWith("Mouse");
            KeyCode key = 0;
            // "Mouse" plus 0, 1 or 2 selects a mouse button, and anything else after "Mouse" is
            // rejected. Key names are parsed ignoring case, and an unknown name skips only this
            // entry.
            if (mouse ? !int.TryParse(press[0].Substring(5), out button) || button < 0 || button > 2 : !Enum.TryParse(press[0], true, out key))
            {
                Console.WriteLine("No key named " + press[0]);
                continue;
            }
            // Frames stays 1 when no count is given. A count that is not a number skips the entry.
            if (press.Length > 1 && !int.TryParse(press[1], out frames))
            {
                Console.WriteLine("Key " + each + ": " + press[1] + " is not a number of frames");
                continue;
            }
            // The message window is opened before Escape goes down, so the key has a dialog to
            // answer. The callback prints the result it closes with.
            if (key == KeyCode.Escape)
                _app.Components.Find<WindowManagerComponent>().ShowDialog("message", (popup, result) => Console.WriteLine("  Message window closed with " + result));
            // This snapshot of the existing screenshots is compared after the key to list only new
            // files.
            var shots = Directory.GetFiles(folder, "screenshot_*.png");
            // The loop runs frames + 1 times: the input is down for the first `frames` frames and
            // released on the last. "PageUp:10" runs 11 frames, with the key down in frames 0 to 9
            // and up in frame 10.
            for (int i = 0; i <= frames; i++)
            {
                if (mouse) Input.SetMouseButton(button, i < frames);
                else Input.SetKey(key, i < frames);
                // While a mouse button is held, the Mouse X axis reads 1 and the pointer moves 10
                // pixels right per frame from the screen's centre. For a key, the pointer stays at
                // the centre.
                Input.SetAxis("Mouse X", mouse && i < frames ? 1 : 0);
                var position = new Vector2(Screen.width / 2 + (mouse ? 10 * i : 0), Screen.height / 2);
                Input.SetMousePosition(position);
                // The map's input layer: a drag with the left button pans the game camera.
                if (mouse && button == 0) camera.GetComponent<ManualCamMovement>().SetPanning(i < frames, position);
                Engine.RunFrame(1 / 60f);
            }
            Frames(70);
            Console.WriteLine("Key " + each + ": camera at " + camera.transform.position + ", orthographic size " + camera.orthographicSize
                + ", tactical alpha " + tactical.Material.color.a + string.Concat(Directory.GetFiles(folder, "screenshot_*.png").Except(shots).Select(shot => ", screenshot " + shot)));
        }
    }

    // "--popup <element>": at the human's turn the player taps an empty field, where the touch input
    // mode opens the popup menu, and picks the element shown with that text (e.g. "End Turn").
    private static void Popup(string pick)
    {
        // Up to 3000 frames run until the local human is on turn and no orders or busy units
        // remain. The method returns if the game state has left "Game" by then.
        var processor = _app.Game.Processor;
        for (int i = 0; i < 3000 && _app.StateHandler.CurrentState == "Game" && (processor.CurrentPlayer.PlayerType != PlayerType.LocalHuman
            || !_app.Game.OrderDispatcher.IsEmpty || _app.Game.Units.AnyUnitsBusy); i++)
            Engine.RunFrame(1 / 60f);
        if (_app.StateHandler.CurrentState != "Game")
            return;
        // The tapped field is the first ground field with no unit and no map objects; any field
        // qualifies on that count when the map has no object layer. First throws if none is free.
        Hex empty = _app.Game.Map.Grounds.Keys.First(hex => _app.Game.Map.Units[hex] == null
            && (_app.Game.Map.MapObjectLayer == null || !_app.Game.Map.MapObjectLayer[hex].Any()));
        var menu = _app.Components.Find<PopupMenuComponent>();
        Tap(empty);
        Console.WriteLine("Round " + processor.CurrentRound + ", team " + processor.CurrentPlayer.Team + " taps the empty field " + empty
            + " (" + _app.Input.GetInputMode().GetType().FullName + "): popup menu open " + _app.Input.PopupMenuOpen + ", elements "
            + (menu.Elements == null ? "none" : string.Join(", ", menu.Elements.Select(each => _app.I18n.Translate(each.Tooltip)))));
        // The element is matched by the exact text of its translated tooltip. Without elements, or
        // without a match, nothing is picked.
        var element = menu.Elements == null ? null : menu.Elements.FirstOrDefault(each => _app.I18n.Translate(each.Tooltip) == pick);
        if (element == null)
        {
            Console.WriteLine("The popup menu has no element " + pick);
            return;
        }
        // The player on turn is remembered before the pick, so the loop below can see the turn
        // pass to someone else.
        Player player = processor.CurrentPlayer;
        menu.Pick(element);
        // For an OpenWindow element, the window named by the element's Parameter is looked up to
        // show whether it became visible.
        Console.WriteLine("Picked " + pick + " (" + element.Command + " " + element.Parameter + "): popup menu open " + _app.Input.PopupMenuOpen
            + (element.Command == "OpenWindow" ? ", window visible " + _app.Components.Find<WindowManagerComponent>().GetViewModel<ViewModel>(element.Parameter).IsVisible : ""));
        // Up to 60 frames run while the same player stays on turn. A pick that does not end the
        // turn uses all 60.
        for (int i = 0; i < 60 && processor.CurrentPlayer == player; i++)
            Engine.RunFrame(1 / 60f);
        Console.WriteLine("Round " + processor.CurrentRound + ", team " + processor.CurrentPlayer.Team + " (" + processor.CurrentPlayer.PlayerType + ") plays");
    }

    // "--dump-view": what each view component has built from the running game.
    private static void DumpView()
    {
        Console.WriteLine("View components initialized: " + string.Join(", ", _app.Components.Initialized.Select(each => each.GetType().Name)));
        foreach (var render in _app.Components.Initialized.OfType<RenderComponent>())
        {
            var meshes = Meshes(render).ToList();
            // The triangle count is the index count divided by three, summed over every mesh of
            // the component's render jobs.
            Console.WriteLine("  " + render.GetType().Name + ": " + meshes.Count + " meshes, " + meshes.Sum(mesh => mesh.vertices.Length)
                + " vertices, " + meshes.Sum(mesh => mesh.triangles.Length / 3) + " triangles");
        }
        var camera = Camera.main;
        Console.WriteLine("  Camera at " + camera.transform.position + ", orthographic size " + camera.orthographicSize
            + ", tactical alpha " + _app.Components.Find<TacticalRenderComponent>().Material.color.a);
        var fog = _app.Components.Find<VisibilityRenderComponent>();
        // For each of the two fog materials, the jobs using that material have their meshes read.
        // Every seventh vertex of each mesh (indices 0, 7, 14, ...) is turned into a field, so a
        // 21-vertex mesh yields three fields.
        foreach (var material in new[] { fog.InvisibleMaterial, fog.UndiscoveredMaterial })
            Console.WriteLine("  Fog " + (material == fog.InvisibleMaterial ? "hidden" : "undiscovered") + " fields: " + string.Join(" ",
                Jobs(fog).Where(job => (Material)Field(job, "_material") == material).SelectMany(job => (IMeshSource)Field(job, "_meshSource"))
                .SelectMany(mesh => Enumerable.Range(0, mesh.vertices.Length / 7).Select(i => HexGrid.WorldToHex(mesh.vertices[i * 7], GameComponent.HexEdge)))));
        var highlights = _app.Components.Find<HighlightRenderComponent>();
        // Each dynamic highlight job has its meshes read from "_meshesSource" and its HighlightSet
        // from "Owner", whose Type names the line.
        foreach (object job in (System.Collections.IEnumerable)Field(highlights, "_dynamicJobs"))
        {
            var meshes = ((IMeshSource)Field(job, "_meshesSource")).ToList();
            Console.WriteLine("  Highlight " + ((GalsaNia.BW.Game.Core.Highlights.HighlightSet)Field(job, "Owner")).Type + ": " + meshes.Count
                + " meshes, " + meshes.Sum(mesh => mesh.vertices.Length) + " vertices");
        }
        // The icon jobs are a separate list, and their meshes are counted together.
        var icons = ((List<RenderJob>)Field(highlights, "_iconRenderJobs")).SelectMany(job => (IMeshSource)Field(job, "_meshSource")).ToList();
        Console.WriteLine("  Highlight icons: " + icons.Count + " meshes, " + icons.Sum(mesh => mesh.vertices.Length) + " vertices");
        var minimap = _app.Components.Find<MinimapRenderComponent>();
        // If there is no minimap, or no ground texture yet, the texture line is left out.
        var texture = minimap == null ? null : minimap._groundTex;
        if (texture != null)
            Console.WriteLine("  Minimap texture " + texture.width + "x" + texture.height + ", colours "
                + string.Join(" ", texture.GetPixels32().Distinct().Select(c => c.r + "," + c.g + "," + c.b)));
        var units = _app.Components.Find<UnitManagerComponent>();
        foreach (Unit unit in _app.Game.Units.GetUnitsOnMap())
        {
            // A unit on the map may have no view, a view without a HUD, or no smoke. Each case is
            // printed as "none".
            var view = units.GetUnitControllerByUnit(unit);
            var hud = view == null || view.HUD == null ? null : view.HUD.IngameUI;
            var smoke = view == null ? null : view.GetComponentInChildren<DamageSmoke>();
            // The view's scene position is printed beside the scene position the manager gives for
            // the unit's field, so that the two can be compared.
            Console.WriteLine("  Unit view " + unit.Id + " at field " + unit.Placement.Position + ": "
                + (view == null ? "none" : "position " + view.transform.position + ", field's position " + units.GetScenePositionOfField(unit.Placement.Position)
                + ", HUD " + (hud == null ? "none" : hud.name + " in " + hud.transform.parent.name)
                + ", smoke " + (smoke == null ? "none" : smoke.Smoke.Count(each => each.enableEmission) + " of " + smoke.Smoke.Length + " emitters")));
        }
        var mapObjects = _app.Components.Find<MapObjectManagerComponent>();
        foreach (var each in mapObjects.GetMapObjectInstances())
            Console.WriteLine("  Map object " + each.MapObject.Name + " at " + each.MapObject.Position + ": " + each.GameObject.name);
        // FindObjectOfType returns a single AnimationSoundPlayer, so only one unit's clip is
        // shown.
        var sounds = UnityEngine.Object.FindObjectOfType(typeof(AnimationSoundPlayer)) as AnimationSoundPlayer;
        Console.WriteLine("  Sound source of a unit: " + (sounds == null || sounds.audio.clip == null ? "no clip" : sounds.audio.clip.name));
        // The attacks' projectiles and effects, made by the FX pool and kept there for reuse.
        var pooled = Enumerable.Range(0, FXPool.Transform.childCount).Select(i => FXPool.Transform.GetChild(i).name);
        // The pool's child objects are grouped by name and counted; three children with the same
        // name print as that name followed by " x3".
        Console.WriteLine("  Attack FX made by the pool: " + string.Join(", ", pooled.GroupBy(name => name).Select(each => each.Key + " x" + each.Count())));
        var windows = _app.Components.Find<WindowManagerComponent>();
        bool closed = false;
        // The callback sets closed only for an OK result. The message window is opened and then
        // hidden with OK, and IsDialogOpen is printed before and after.
        windows.ShowDialog("message", (popup, result) => closed = result == PopupViewModel.DialogResult.OK);
        Console.WriteLine("  Window " + windows.GetViewModel<ViewModel>("message").Name() + " open: " + windows.IsDialogOpen());
        windows.HideDialog(PopupViewModel.DialogResult.OK);
        Console.WriteLine("  Window closed with OK: " + closed + ", open: " + windows.IsDialogOpen());
        // Bridges, music and trails.
        FieldInfo x = typeof(Matrix4x4).GetField("m03", BindingFlags.Instance | BindingFlags.NonPublic), z = typeof(Matrix4x4).GetField("m23", BindingFlags.Instance | BindingFlags.NonPublic);
        // Each positioned bridge job's world position comes from its matrix's translation, where
        // m03 is x and m23 is z. Y is set to 0, and the position is converted to a field.
        Console.WriteLine("  Bridge pieces on fields: " + string.Join(" ", Jobs(_app.Components.Find<BridgeRenderComponent>()).OfType<PositionedRenderJob>()
            .Select(job => HexGrid.WorldToHex(new Vector3((float)x.GetValue(job.Matrix), 0, (float)z.GetValue(job.Matrix))))));
        // The sound manager's private music source is read by reflection for comparison with the
        // background music component's own source.
        var musicSource = (AudioSource)typeof(SoundManagerComponent).GetField("mMusicSource", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_app.Components.Find<SoundManagerComponent>());
        var music = _app.Components.Find<BackgroundMusicComponent>();
        Console.WriteLine("  Music clip " + music.AudioSource.clip.name + " at volume " + music.AudioSource.volume + ", sound manager's " + (musicSource.clip == null ? "none" : musicSource.clip.name) + " at volume " + musicSource.volume
            + ", screen " + Screen.width + "x" + Screen.height + ", anti-aliasing " + QualitySettings.antiAliasing + ", v-sync " + QualitySettings.vSyncCount);
        // Passing true includes inactive trails under the FX pool.
        var trails = FXPool.Transform.GetComponentsInChildren<TrailComponent>(true);
        // Each trail's point count is the vertex count of the mesh in its private render job.
        Console.WriteLine("  Trails: " + trails.Length + ", points " + string.Join(" ", trails.Select(each => ((Mesh)TrailMesh.GetValue(TrailJob.GetValue(each))).vertices.Length)));
    }

    /// <summary>
    /// Both FieldInfos are looked up once, when the type is initialised. Mesh is read from the
    /// declared type of the "_renderJob" field.
    /// </summary>
    private static readonly FieldInfo TrailJob = typeof(TrailComponent).GetField("_renderJob", BindingFlags.Instance | BindingFlags.NonPublic);
    private static readonly FieldInfo TrailMesh = TrailJob.FieldType.GetField("Mesh");

    private static IEnumerable<RenderJob> Jobs(RenderComponent component)
    {
        // "_renderJobs" is looked up on RenderComponent itself, so it is found for every subclass.
        // If the field is null, the result is an empty array. Otherwise the entries come from the
        // collection's AllEntries property, found on its runtime type.
        var jobs = typeof(RenderComponent).GetField("_renderJobs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);
        return jobs == null ? new RenderJob[0] : (IEnumerable<RenderJob>)jobs.GetType().GetProperty("AllEntries").GetValue(jobs);
    }

    private static IEnumerable<Mesh> Meshes(RenderComponent component)
    {
        // Every job's mesh source is enumerated, and the meshes of all jobs are joined into one
        // sequence.
        return Jobs(component).SelectMany(job => (IMeshSource)Field(job, "_meshSource"));
    }

    // A field the component keeps to itself, read as the view holds it.
    private static object Field(object owner, string name)
    {
        // The lookup uses the owner's runtime type. A private field declared only on a base class
        // is not found there, and a missing field makes GetField return null, so the call throws.
        return owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
    }
}
