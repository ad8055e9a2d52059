// The host's part of a played game that is not the menus: the rest of the game scene's view
// components, the orders the players give as they run, and "--dump-view", what each view
// component has built.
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
        public MessageWindow() : base("message") { }
    }

    // The game scene's other objects: highlights, seams, minimap with its camera, sound, music,
    // activity focus, scrolling messages, windows, render settings, screenshot camera, clouds.
    private static void BuildSceneView(Camera camera)
    {
        var highlights = Add<HighlightRenderComponent>("Highlights");
        highlights.OverlayMaterial = Mat("BW/Highlight");
        highlights.OutlineMaterial = Mat("BW/Outline");
        // Tiles for the types that the overlay texture has (the deployment zones have none).
        foreach (GalsaNia.BW.Game.Core.Highlights.HighlightType type in Enum.GetValues(typeof(GalsaNia.BW.Game.Core.Highlights.HighlightType)))
            if (!type.ToString().StartsWith("DEPLOYMENT")) highlights.HighlightProps.Add(new HighlightRenderComponent.HighlightProperties { Type = type, Speed = 10, MaxDelay = 1 });
        Add<SeamRenderComponent>("Seams");
        var minimap = Add<MinimapRenderComponent>("Minimap");
        minimap.Material = Mat("BW/Minimap");
        minimap.TerrainTexMaterial = Mat("BW/MinimapTexture");
        minimap.Camera = Add<Camera>("Minimap Camera");
        // Even the small Demo map gets the one-pixel-per-field texture.
        minimap.FastGroundThreshold = 1;
        var sound = Add<SoundManagerComponent>("Sound");
        sound.IsIngame = true;
        sound.Music = new List<AudioClip>();
        Add<BackgroundMusicComponent>("Music");
        Add<ActivityFocusComponent>("ActivityFocus").DoFocusCurrentSelected = true;
        Add<ScrollingMessageComponent>("ScrollingMessages");
        Add<UnitMouseOverComponent>("UnitMouseOver");
        Add<RenderSettingsComponent>("RenderSettings").mainCamera = camera;
        Add<StatsComponent>("Stats");
        Add<CutsceneComponent>("Cutscene");
        var dropShip = new GameObject("DropShip");
        dropShip.AddComponent<Animation>();
        Add<DropSquadComponent>("DropSquads").DropShipPrefab = dropShip;
        var windows = Add<WindowManagerComponent>("Windows");
        windows.Windows = new ViewModel[] { new GameObject("MessageWindow").AddComponent<MessageWindow>() };
        camera.gameObject.AddComponent<ScreenshotComponent>().camera = camera;
        var clouds = new GameObject("Clouds");
        clouds.AddComponent<Projector>().material = Mat("BW/Clouds");
        clouds.AddComponent<CookieClouds>();
        _app.Game.OrderDispatcher.OnOrderDispatched += LogOrder;
    }

    // The computer's orders as it gives them, and any order the game refuses.
    private static void LogOrder(object sender, OrderEventArgs e)
    {
        Unit unit = e.Order.Executer;
        Player player = unit == null ? null : _app.Game.Processor.GetPlayers().FirstOrDefault(each => each.Team == unit.Team);
        if (unit == null || (e.Success && (player == null || player.PlayerType != PlayerType.LocalAI)))
            return;
        string what = e.Order is MoveOrder ? "moves to " + ((MoveOrder)e.Order).MovePath.LastOrDefault() + " along "
                + string.Join(" ", ((MoveOrder)e.Order).MovePath)
            : e.Order is UnitInteractOrder ? "attacks unit " + ((UnitInteractOrder)e.Order).TargetUnit.Id
            : e.Order.GetType().Name;
        Console.WriteLine((player != null && player.PlayerType == PlayerType.LocalAI ? "AI: " : "") + "unit " + unit.Id
            + " (" + unit.Template.Name + ") " + what + (e.Success ? "" : ": refused, the unit stays at " + unit.Placement.Position));
    }

    // The player drags the unit to a field beyond its reach; the game's own check refuses it.
    private static void MoveOutOfReach(Unit unit)
    {
        if (unit == null) return;
        var movement = unit.Modules.FindFirst<GalsaNia.BW.Game.Core.Units.Modules.MovementModule>();
        var fields = movement.FindReachableFields();
        Hex far = _app.Game.Map.Grounds.Keys.Where(hex => !fields.Contains(hex) && _app.Game.Map.Units[hex] == null)
            .OrderByDescending(hex => hex.Distance(unit.Placement.Position)).First();
        // The path in the input mode's form: the fields after the unit's own, up to the target.
        var path = new List<Hex>();
        for (Hex step = unit.Placement.Position; step != far; path.Add(step))
            step = step.Neighbours.OrderBy(hex => hex.Distance(far)).First();
        Console.WriteLine("Unit " + unit.Id + " tries " + unit.Placement.Position + " -> " + far + " (out of reach)");
        _app.Input.InjectOrder(new MoveOrder(unit, path));
        for (int i = 0; i < 60 && !_app.Game.OrderDispatcher.IsEmpty; i++)
            Engine.RunFrame(1 / 60f);
    }

    // "--dump-view": what each view component has built from the running game.
    private static void DumpView()
    {
        Console.WriteLine("View components initialized: " + string.Join(", ", _app.Components.Initialized.Select(each => each.GetType().Name)));
        foreach (var render in _app.Components.Initialized.OfType<RenderComponent>())
        {
            var meshes = Meshes(render).ToList();
            Console.WriteLine("  " + render.GetType().Name + ": " + meshes.Count + " meshes, " + meshes.Sum(mesh => mesh.vertices.Length)
                + " vertices, " + meshes.Sum(mesh => mesh.triangles.Length / 3) + " triangles");
        }
        var minimap = _app.Components.Find<MinimapRenderComponent>();
        var texture = minimap == null ? null : minimap._groundTex;
        if (texture != null)
            Console.WriteLine("  Minimap texture " + texture.width + "x" + texture.height + ", colours "
                + string.Join(" ", texture.GetPixels32().Distinct().Select(c => c.r + "," + c.g + "," + c.b)));
        var units = _app.Components.Find<UnitManagerComponent>();
        foreach (Unit unit in _app.Game.Units.GetUnitsOnMap())
        {
            var view = units.GetUnitControllerByUnit(unit);
            Console.WriteLine("  Unit view " + unit.Id + " at field " + unit.Placement.Position + ": "
                + (view == null ? "none" : "position " + view.transform.position + ", field's position " + units.GetScenePositionOfField(unit.Placement.Position)));
        }
        var mapObjects = _app.Components.Find<MapObjectManagerComponent>();
        foreach (var each in mapObjects.GetMapObjectInstances())
            Console.WriteLine("  Map object " + each.MapObject.Name + " at " + each.MapObject.Position + ": " + each.GameObject.name);
        var sounds = UnityEngine.Object.FindObjectOfType(typeof(AnimationSoundPlayer)) as AnimationSoundPlayer;
        Console.WriteLine("  Sound source of a unit: " + (sounds == null || sounds.audio.clip == null ? "no clip" : sounds.audio.clip.name));
        // The attacks' projectiles and effects, made by the FX pool and kept there for reuse.
        var pooled = Enumerable.Range(0, FXPool.Transform.childCount).Select(i => FXPool.Transform.GetChild(i).name);
        Console.WriteLine("  Attack FX made by the pool: " + string.Join(", ", pooled.GroupBy(name => name).Select(each => each.Key + " x" + each.Count())));
        var music = _app.Components.Find<BackgroundMusicComponent>();
        Console.WriteLine("  Music volume " + music.AudioSource.volume);
        var windows = _app.Components.Find<WindowManagerComponent>();
        bool closed = false;
        windows.ShowDialog("message", (popup, result) => closed = result == PopupViewModel.DialogResult.OK);
        Console.WriteLine("  Window " + windows.GetViewModel<ViewModel>("message").Name() + " open: " + windows.IsDialogOpen());
        windows.HideDialog(PopupViewModel.DialogResult.OK);
        Console.WriteLine("  Window closed with OK: " + closed + ", open: " + windows.IsDialogOpen());
    }

    private static IEnumerable<Mesh> Meshes(RenderComponent component)
    {
        var jobs = typeof(RenderComponent).GetField("_renderJobs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);
        if (jobs == null)
            return new Mesh[0];
        var entries = (IEnumerable<RenderJob>)jobs.GetType().GetProperty("AllEntries").GetValue(jobs);
        var source = typeof(RenderJob).GetField("_meshSource", BindingFlags.Instance | BindingFlags.NonPublic);
        return entries.SelectMany(job => (IMeshSource)source.GetValue(job));
    }
}
