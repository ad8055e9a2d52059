/*
 * Builds the game's scene in the engine harness and checks what the view shows after a small map
 * loads. The views checked are terrain and fog meshes, the minimap texture, unit animations and
 * effects, camera controls, music, dialogs and highlights, plus a few helpers that need no scene.
 * StartScene loads the shipped manifests, registers the application and creates the view
 * components. LoadedScene runs frames until they are registered, adds both players and loads the
 * map. Most tests then queue orders and alternate dispatching with frames until the game is idle,
 * reading private render jobs by reflection to count mesh vertices at seven per hex fan. The xUnit
 * collection attribute keeps these tests from running in parallel with others that share the
 * statically initialized application.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Unity.Components;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Unity.Terrain;
using UnityEngine;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    // The view as the game's scene holds it: GameObjects with the components added (they register
    // themselves through GameComponent.Awake), frames run by the engine, the application updated
    // from a behaviour as Starter.Update does. Art is the blank placeholders in Assets/Resources.
    [Collection("GameApplication")]
    public class ViewTests
    {
        // Drives the application from the engine's frames, as Starter.Update does.
        class AppDriver : MonoBehaviour
        {
            /// <summary>
            /// Assigned by StartScene right after AddComponent; no frame runs in between, so Update
            /// never sees it unset.
            /// </summary>
            public GameApplication App;

            private void Update()
            {
                // Forwards each engine frame's delta time, so the game advances on the engine's
                // clock rather than on a timer of its own.
                App.Update(Time.deltaTime);
            }
        }

        // Eight by four fields; the outer ring is the map's margin, which units do not enter.
        const string Map8x4 = @"<battleworldsmap width=""8"" height=""4"">
<grounds>5|0 5|0 5|0 400|0 400|0 5|0 5|0 5|0
5|0 5|0 5|1 5|0 400|0 5|0 5|0 5|0
5|0 5|0 5|1 5|0 5|0 5|0 5|0 5|0
6|0 6|0 5|0 5|0 5|0 5|0 5|0 5|0</grounds>
<units><unit id=""1"" template=""lighttank"" team=""1"" x=""1"" y=""1"" direction=""SouthEast""/></units>
<state><mission/>
 <processor currentTeam=""1"" currentRound=""1"" currentTurn=""1""><players>
  <player name=""Human"" team=""1"" type=""LocalHuman"" color=""0,0,255""/><player name=""Computer"" team=""2"" type=""LocalAI"" color=""255,0,0""/>
 </players></processor>
 <random z=""12345"" w=""42""/><dispatcher next_order_id=""1""/><variables/></state>
<visibility/>
</battleworldsmap>";

        // The repository's Assets folder, found from this source file's place.
        static string RepoAssets([CallerFilePath] string here = "")
        {
            // The compiler fills in this file's path at the call site, for example
            // tests/Game.Tests/ViewTests.cs; its directory, two levels up, is the repository root,
            // and Assets lies under it.
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(here), "..", "..", "Assets"));
        }

        /// <summary>
        /// Builds a new material on every call, so no two components share a material instance.
        /// </summary>
        static Material Mat(string shader)
        {
            return new Material(Shader.Find(shader));
        }

        /// <summary>
        /// Each call makes its own GameObject, so every component sits on a separate object and
        /// only the component is returned to the caller.
        /// </summary>
        static T Add<T>(string name) where T : Component
        {
            return new GameObject(name).AddComponent<T>();
        }

        // The application with the shipped grounds and units, and the scene's view components.
        static GameApplication StartScene()
        {
            // Set before anything reads the Application paths, so the streaming-asset manifests
            // below come from this repository's Assets folder.
            Application.dataPath = RepoAssets();
            // The routine delegate handed to the application returns null for any routine it
            // receives.
            var app = new GameApplication(routine => null);
            // Grounds, map objects and upgrades are loaded before the units, and all of them
            // before GameApplication.Initialize.
            app.Resources.LoadManifestXml(app.Resources.GetFileContents(Application.streamingAssetsPath + "/Grounds/grounds.xml"));
            app.Resources.LoadManifestXml(app.Resources.GetFileContents(Application.streamingAssetsPath + "/Grounds/mapobjects.xml"));
            app.Resources.LoadManifestXml(app.Resources.GetFileContents(Application.streamingAssetsPath + "/Grounds/upgrades.xml"));
            // The ".*" pattern takes every file the units manifest lists, and each one is loaded
            // as a manifest in turn.
            foreach (var file in app.Resources.GetFilePathsFromManifest(Application.streamingAssetsPath, Application.streamingAssetsPath + "/Units/manifest.xml", ".*"))
                app.Resources.LoadManifestXml(app.Resources.GetFileContents(file));
            // The settings setup on the next two lines reads app.Settings, so it follows the
            // static registration of the application.
            GameApplication.Initialize(app);
            SoundManagerComponent.InitSettings(app.Settings);
            UnitController.InitSettings(app.Settings);

            var root = new GameObject("CameraRoot");
            // The MainCamera tag is what makes Camera.main find this camera in the F3 zoom test.
            var cameraGo = new GameObject("Main Camera") { tag = "MainCamera" };
            cameraGo.transform.parent = root.transform;
            cameraGo.AddComponent<Camera>().orthographic = true;
            var cam = cameraGo.AddComponent<ManualCamMovement>();
            // The curve maps zoom 0 to a distance of 20 and zoom 1 to 80; the F3 test depends on
            // the end value of 80.
            cam.distCurve = new AnimationCurve(new Keyframe(0, 20), new Keyframe(1, 80));

            Add<TerrainRenderComponent>("Terrain").groundMaterial = Mat("BW/Terrain/Ground");
            Add<BridgeRenderComponent>("Bridges");
            var tactical = Add<TacticalRenderComponent>("Tactical");
            tactical.Material = Mat("BW/Tactical");
            var streets = Add<StreetRenderComponent>("Streets");
            streets.Materials = new[] { Mat("BW/Street") };
            streets.TrackMaterials = new[] { Mat("BW/Track") };
            // Linking the streets to the tactical renderer is what lets the tactical test expect
            // the streets to turn inactive once the tactical view is opaque.
            streets.TacticalRender = tactical;
            var fog = Add<VisibilityRenderComponent>("Visibility");
            fog.InvisibleMaterial = Mat("BW/Fog");
            fog.UndiscoveredMaterial = Mat("BW/Undiscovered");

            // This scene object is handed to the unit manager as the template for each unit's HUD.
            var hudPrefab = new GameObject("HUD");
            hudPrefab.AddComponent<AbstractIngameUnitUI>();
            var units = Add<UnitManagerComponent>("Units");
            units.UnitHUDPrefab = hudPrefab;
            units.HUDParent = new GameObject("HUDs").transform;
            units.CorpseNode = new GameObject("Corpses").transform;
            Add<MapObjectManagerComponent>("MapObjects");

            var minimap = Add<MinimapRenderComponent>("Minimap");
            minimap.Material = Mat("BW/Minimap");
            minimap.TerrainTexMaterial = Mat("BW/MinimapTexture");
            // The minimap renders through a camera of its own, apart from the tagged main camera.
            minimap.Camera = new GameObject("Minimap Camera").AddComponent<Camera>();
            // Even this small map gets the one-pixel-per-field texture.
            minimap.FastGroundThreshold = 1;

            // The driver is added last, but the application's updates only begin with the first
            // frame that Frames runs.
            new GameObject("Starter").AddComponent<AppDriver>().App = app;
            return app;
        }

        static void Frames(int count)
        {
            // Every frame steps 0.05 seconds, so 20 frames are one second and 40 frames are two.
            for (int i = 0; i < count; i++)
                Engine.RunFrame(0.05f);
        }

        static GameApplication LoadedScene(string map)
        {
            var app = StartScene();
            // Twenty frames let every component created in StartScene finish registering, which
            // the empty Pending list then confirms before the map loads.
            Frames(20);
            Assert.Empty(app.Components.Pending);
            // The players are known before the map loads, so the units it places have their owners.
            app.Game.Processor.AddPlayer(new Player(1, PlayerType.LocalHuman));
            app.Game.Processor.AddPlayer(new Player(2, PlayerType.LocalAI));
            // The serializer is given the document's root element name, battleworldsmap.
            app.Game.Load(ResourceManager.CreateSerializer(map, "battleworldsmap"));
            app.Game.Processor.StartAfterLoad();
            // Two more frames let the view components build from the map that was just loaded.
            Frames(2);
            return app;
        }

        static IEnumerable<RenderJob> Jobs(RenderComponent component)
        {
            // The job container is private and its type is not named here, so both the field and
            // its AllEntries property are looked up by name. A renamed member makes the lookup
            // return null and the test fail with an exception.
            var jobs = typeof(RenderComponent).GetField("_renderJobs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);
            return (IEnumerable<RenderJob>)jobs.GetType().GetProperty("AllEntries").GetValue(jobs);
        }

        static IEnumerable<Mesh> Meshes(RenderComponent component)
        {
            var source = typeof(RenderJob).GetField("_meshSource", BindingFlags.Instance | BindingFlags.NonPublic);
            // Every job's private mesh source can be enumerated as meshes, and these are flattened
            // into one sequence across all jobs.
            return Jobs(component).SelectMany(job => (IMeshSource)source.GetValue(job));
        }

        [Fact]
        public void TerrainMeshHasAHexFanPerFieldOfTheMap()
        {
            var app = LoadedScene(Map8x4);
            var terrain = app.Components.Find<TerrainRenderComponent>();

            var vertices = Meshes(terrain).Sum(mesh => mesh.vertices.Length);

            // One fan per field, a centre plus six corners: 8 × 4 fields × 7 vertices = 224.
            Assert.Equal(8 * 4 * 7, vertices);
        }
    
        [Fact]
        public void MinimapTexturePixelsCarryTheGroundsMinimapColours()
        {
            var app = LoadedScene(Map8x4);
            var terrain = app.Components.Find<TerrainRenderComponent>();
            var texture = app.Components.Find<MinimapRenderComponent>()._groundTex;
            var grounds = app.Game.Map.Grounds;

            // Fields in sight show their ground's colour, fields never seen are black; texture
            // rows run from the map's last row up.
            var layer = app.Game.Map.Visibility.CurrentLayer;
            Color32[] pixels = texture.GetPixels32();
            int seen = 0;
            foreach (Hex field in grounds.Keys)
            {
                // Width 8 and last row 3 match the 8 by 4 map; field (1,1) reads pixel (3 − 1) × 8
                // + 1 = 17.
                Color32 pixel = pixels[(3 - field.Y) * 8 + field.X];
                // Fields that are discovered but not in sight fall through both branches and are
                // not checked.
                if (layer.IsVisible(field))
                {
                    seen++;
                    Assert.Equal((Color32)terrain.GetVisualGround(grounds[field]).MinimapColor, pixel);
                }
                else if (!layer.IsDiscovered(field))
                    Assert.Equal(new Color32(0, 0, 0, 255), pixel);
            }
            // Some fields must be in sight and at least one must not, out of 32.
            Assert.InRange(seen, 1, 31);
        }

        [Fact]
        public void MoveAnimationEndsAtTheTargetsWorldPosition()
        {
            var app = LoadedScene(Map8x4);
            var unitViews = app.Components.Find<UnitManagerComponent>();
            var unit = app.Game.Units.GetUnitById(1);
            var view = unitViews.GetUnitControllerByUnit(unit);

            var target = new Hex(2, 2);
            // The path the unit's movement module finds to (2,2) becomes the move order.
            app.Game.OrderDispatcher.Queue(new Core.Orders.MoveOrder(unit, unit.Modules.FindFirst<Core.Units.Modules.MovementModule>().FindPath(target).ToList()));
            // At most 200 rounds, ten simulated seconds, while orders remain or any unit is still
            // busy; if the limit runs out the assertions below fail.
            for (int i = 0; i < 200 && (!app.Game.OrderDispatcher.IsEmpty || app.Game.Units.AnyUnitsBusy); i++)
            {
                app.Game.OrderDispatcher.Dispatch(0.05f);
                Frames(1);
            }

            Assert.Equal(target, unit.Placement.Position);
            // The unit's view must end at the exact scene position the manager gives for the
            // target field.
            Assert.Equal(unitViews.GetScenePositionOfField(target), view.transform.position);
        }
    
        [Fact]
        public void FogCoversTheFieldsTheVisibilityLayerHides()
        {
            var app = LoadedScene(Map8x4);
            var fog = app.Components.Find<VisibilityRenderComponent>();
            // Counts the layer's nodes that are not visible, whether or not they were ever
            // discovered.
            var hidden = app.Game.Map.Visibility.CurrentLayer.Where(node => !node.Visible).Count();

            Assert.InRange(hidden, 1, 31);
            // Each hidden field adds one seven-vertex fan to the fog, so 10 hidden fields would
            // give 70 vertices.
            Assert.Equal(hidden * 7, Meshes(fog).Sum(mesh => mesh.vertices.Length));
        }

        [Fact]
        public void TacticalViewFadesInOverTheTerrainAndHidesTheStreets()
        {
            var app = LoadedScene(Map8x4);
            var camera = app.Components.Find<ManualCamMovement>();
            var tactical = app.Components.Find<TacticalRenderComponent>();
            var toggled = new List<bool>();
            // The handler records the state after each toggle, so the expected list shows the view
            // turning on and then off.
            camera.TacticalViewToggled += (sender, e) => toggled.Add(camera.TacticalViewActive);

            camera.ToggleTacticalView();
            // Twenty-five frames, 1.25 seconds, give the fade time to finish before its end state
            // is checked.
            Frames(25);
            Assert.True(tactical.IsOpaque);
            Assert.False(app.Components.Find<StreetRenderComponent>().Active);

            camera.ToggleTacticalView();
            Frames(25);
            Assert.False(tactical.IsActive);
            Assert.Equal(new[] { true, false }, toggled);
        }

        static void Press(KeyCode key)
        {
            // The key is held for a single frame and then released, followed by 25 frames for the
            // zoom or fade it starts to settle.
            Input.SetKey(key, true);
            Frames(1);
            Input.SetKey(key, false);
            Frames(25);
        }

        [Fact]
        public void ADragPansTheCameraFunctionKeysZoomToTheirPresetsAndF2SavesAScreenshotBesideTheData()
        {
            var app = LoadedScene(Map8x4);
            var camera = app.Components.Find<ManualCamMovement>();
            // The screenshot component sits on the camera's object and is given that camera to
            // capture.
            camera.gameObject.AddComponent<ScreenshotComponent>().camera = camera.camera;
            // With dataPath set to the repository's Assets, its parent is the repository root, and
            // the screenshots are listed before the test so that only the new one is counted.
            string folder = Directory.GetParent(Application.dataPath).FullName;
            var before = Directory.GetFiles(folder, "screenshot_*.png");

            // A drag to the right takes the map along: the camera goes left.
            float x = camera.transform.position.x;
            // Eleven steps move the mouse from x 100 to 200 in steps of 10; the last call passes
            // false, which ends the drag.
            for (int i = 0; i <= 10; i++)
            {
                Input.SetMousePosition(new Vector3(100 + 10 * i, 100));
                camera.SetPanning(i < 10, new Vector2(100 + 10 * i, 100));
                Frames(1);
            }
            // The camera must move more than one unit left, and the message shows its position
            // before and after the drag.
            Assert.True(camera.transform.position.x < x - 1, x + " -> " + camera.transform.position.x);

            // F3 zooms out to the curve's end, 80 away, a fifth of it the orthographic size, and
            // brings in the tactical map.
            Press(KeyCode.F3);
            Assert.Equal(16f, Camera.main.orthographicSize, 3);
            Assert.True(app.Components.Find<TacticalRenderComponent>().IsOpaque);

            Press(KeyCode.F2);
            // Exactly one new screenshot must appear, and deleting it leaves the folder as it was
            // for later runs.
            File.Delete(Assert.Single(Directory.GetFiles(folder, "screenshot_*.png").Except(before)));
        }

        [Fact]
        public void MusicPlaysItsClipAtTheMusicSettingAndAVolumeNotOfferedSelectsTheFirst()
        {
            var app = LoadedScene(Map8x4);
            var music = Add<BackgroundMusicComponent>("Music");
            // Fully qualified because the imported Core.Resources namespace also goes by the name
            // Resources.
            music.MusicClip = UnityEngine.Resources.Load<AudioClip>("sounds/music1");
            // Two frames let the new component start before its setting is changed.
            Frames(2);
            var setting = app.Settings.Get("Music");

            // "80%" is expected to give a volume of 0.8 once a frame has run.
            setting.Selection = "80%";
            Frames(1);
            Assert.Equal("music1", music.AudioSource.clip.name);
            Assert.Equal(0.8f, music.AudioSource.volume, 4);

            setting.Selection = "85%";
            // The setting falls back to its first option, "0%", without running a frame.
            Assert.Equal("0%", setting.Selection);
        }

        // The tank (unit 1) attacks an infantry unit (unit 2) next to it, and the view plays it out.
        static GameApplication AfterTheTanksAttack()
        {
            // Adds an infantry unit of team 2 at (2,2), next to the tank at (1,1), by inserting it
            // before the closing units tag.
            var app = LoadedScene(Map8x4.Replace("</units>", @"<unit id=""2"" template=""infantrybot"" team=""2"" x=""2"" y=""2"" direction=""NorthWest""/></units>"));
            // The tank interacts with the infantry, and the loop below runs the resulting attack
            // and counterattack to its end.
            app.Game.OrderDispatcher.Queue(new Core.Orders.UnitInteractOrder(app.Game.Units.GetUnitById(1), app.Game.Units.GetUnitById(2)));
            for (int i = 0; i < 200 && (!app.Game.OrderDispatcher.IsEmpty || app.Game.Units.AnyUnitsBusy); i++)
            {
                app.Game.OrderDispatcher.Dispatch(0.05f);
                Frames(1);
            }
            return app;
        }

        [Fact]
        public void AttackPlaysTheModelsAttackSoundAsCombatSound()
        {
            var app = AfterTheTanksAttack();
            var unitViews = app.Components.Find<UnitManagerComponent>();
            Core.Units.Unit tank = app.Game.Units.GetUnitById(1), infantry = app.Game.Units.GetUnitById(2);

            // The tank's look is animated: its sound player plays "<model>@attack" at the combat
            // volume ("50%" times 0.6); the infantry's look is not, so its counterattack is silent.
            AudioSource tankSound = unitViews.GetUnitControllerByUnit(tank).GetComponentInChildren<AnimationSoundPlayer>().audio;
            Assert.Equal("model@attack", tankSound.clip.name);
            Assert.Equal(0.3f, tankSound.volume, 4);
            // The infantry's sound player has no clip at all, not merely a quiet one.
            Assert.Null(unitViews.GetUnitControllerByUnit(infantry).GetComponentInChildren<AnimationSoundPlayer>().audio.clip);
            // Its finished jobs hand culling back to the renderers.
            Assert.Equal(AnimationCullingType.BasedOnRenderers, unitViews.GetUnitControllerByUnit(tank).GetComponentInChildren<Animation>().cullingType);
        }

        [Fact]
        public void AttackLaunchesTheModelsShellWhichExplodesAtTheTarget()
        {
            var app = AfterTheTanksAttack();
            Core.Units.Unit tank = app.Game.Units.GetUnitById(1), infantry = app.Game.Units.GetUnitById(2);

            // The tank's launcher fired the shell from the FX pool; the shell went back to the pool
            // when the launcher finished, and its explosion was spawned at the infantry's field.
            var launcher = app.Components.Find<UnitManagerComponent>().GetUnitControllerByUnit(tank).GetComponentsInChildren<ProjectileLauncher>(true).Single();
            Assert.True(launcher.Done);
            // FXPool is not referenced by type, so it is found in the components' assembly by name
            // and its static Transform property is read with a null target.
            var pool = (Transform)typeof(ProjectileLauncher).Assembly.GetType("GalsaNia.BW.Game.Unity.Components.FXPool").GetProperty("Transform").GetValue(null);
            // Collects every child of the pool, whether active or not.
            var pooled = Enumerable.Range(0, pool.childCount).Select(pool.GetChild).ToList();
            Assert.Contains(pooled, each => each.name == "shell" && !each.gameObject.activeInHierarchy);
            Vector3 target = app.Components.Find<UnitManagerComponent>().GetScenePositionOfField(infantry.Placement.Position);
            // The explosion counts as being at the target if it lies within one hex edge of the
            // infantry field's scene position.
            Assert.Contains(pooled, each => each.name == "explosion" && (each.position - target).magnitude <= GameComponent.HexEdge);
        }

        [Fact]
        public void TheHitUnitSmokesByTheHealthItLost()
        {
            var app = AfterTheTanksAttack();
            var unitViews = app.Components.Find<UnitManagerComponent>();

            // The infantry is down to a sixth of its health: light and heavy smoke; the tank that
            // took its counterattack kept nine tenths: none.
            Assert.All(unitViews.GetUnitControllerByUnit(app.Game.Units.GetUnitById(2)).GetComponentInChildren<DamageSmoke>().Smoke, each => Assert.True(each.enableEmission));
            // Every smoke system on the tank must be switched off, where every one on the infantry
            // was switched on.
            Assert.All(unitViews.GetUnitControllerByUnit(app.Game.Units.GetUnitById(1)).GetComponentInChildren<DamageSmoke>().Smoke, each => Assert.False(each.enableEmission));
        }

        [Fact]
        public void BridgePiecesStandOnTheStreetsWaterFieldsAndTheShoresItLeaves()
        {
            // The street runs from (2,3) over (2,2) and (2,1) and across the water at (3,1) and
            // (4,1) to (5,1).
            var app = LoadedScene(Map8x4.Replace("5|1 5|0 400|0 5|0", "5|1 400|1 400|1 5|1").Replace("6|0 6|0 5|0", "6|0 6|0 5|1"));
            // m03 and m23 are the x and z entries of a matrix's translation column, read by
            // reflection because they are not public here.
            FieldInfo x = typeof(Matrix4x4).GetField("m03", BindingFlags.Instance | BindingFlags.NonPublic), z = typeof(Matrix4x4).GetField("m23", BindingFlags.Instance | BindingFlags.NonPublic);

            // Each bridge piece's translation, with y set to 0, is turned back into the field it
            // stands on.
            var fields = Jobs(app.Components.Find<BridgeRenderComponent>()).Cast<PositionedRenderJob>().Select(job => HexGrid.WorldToHex(new Vector3((float)x.GetValue(job.Matrix), 0, (float)z.GetValue(job.Matrix))));

            // The water fields, and the land fields whose street leads into the water; not (2,3).
            Assert.Equal(new[] { new Hex(2, 1), new Hex(2, 2), new Hex(3, 1), new Hex(4, 1), new Hex(5, 1) }, fields.OrderBy(hex => hex.X).ThenBy(hex => hex.Y));
        }

        // The mine is hidden once it is laid, so its view is built out of the spawn batch: it still
        // runs, the mine's attack ends and so does the turn.
        [Fact]
        public void AUnitSteppingOnAHiddenMineIsDamagedAndTheTurnEnds()
        {
            var app = LoadedScene(Map8x4.Replace("</units>", @"<unit id=""2"" template=""minelayer"" team=""2"" x=""5"" y=""1"" direction=""North""/></units>"));
            Core.Units.Unit tank = app.Game.Units.GetUnitById(1), layer = app.Game.Units.GetUnitById(2);
            // The mine goes on the first field that the mine layer at (5,1) can deploy to.
            Core.Hex field = layer.Modules.FindFirst<Core.Units.Modules.MineLayerModule>().DeployHexes.First();
            app.Game.OrderDispatcher.Queue(new Core.Orders.LayMineOrder(layer, field));
            // Five frames are enough for the lay order to take effect, and the next line checks
            // that the mine is hidden from team 1.
            Frames(5);
            Assert.True(app.Game.Map.Units[field].IsHiddenFor(1));

            // The tank moves onto the mine's field, then the turn ends and the next one begins,
            // all queued at once.
            app.Game.OrderDispatcher.Queue(new Core.Orders.MoveOrder(tank, tank.Modules.FindFirst<Core.Units.Modules.MovementModule>().FindPath(field).ToList()));
            app.Game.OrderDispatcher.Queue(new Core.Orders.PlayerOrder(app.Game.Processor, Core.Orders.PlayerOrder.ActionType.EndTurn));
            app.Game.OrderDispatcher.Queue(new Core.Orders.PlayerOrder(app.Game.Processor, Core.Orders.PlayerOrder.ActionType.BeginTurn));
            // Runs up to 400 frames, twenty seconds, and stops as soon as the turn number changes.
            for (int i = 0; i < 400 && app.Game.Processor.CurrentTurn == 1; i++)
                Frames(1);

            Assert.True(tank.Modules.FindFirst<Core.Units.Modules.HealthModule>().Hitpoints < 100);
            Assert.Equal(2, app.Game.Processor.CurrentTurn);
        }

        class MessageWindow : Unity.Viewmodels.PopupViewModel
        {
            /// <summary>
            /// The "message" name is what ShowDialog uses to find this window.
            /// </summary>
            public MessageWindow() : base("message") { }
        }

        [Fact]
        public void WindowManagerOpensOneDialogAtATimeAndClosesItWithTheResult()
        {
            var app = LoadedScene(Map8x4);
            var windows = Add<WindowManagerComponent>("Windows");
            windows.Windows = new Unity.Viewmodels.ViewModel[] { new GameObject("MessageWindow").AddComponent<MessageWindow>() };
            Frames(2);
            var results = new List<string>();

            // The second request arrives while the first dialog is still open; its callback never
            // runs, since only the first result is recorded and no dialog stays open afterwards.
            windows.ShowDialog("message", (popup, result) => results.Add("first " + result));
            windows.ShowDialog("message", (popup, result) => results.Add("second " + result));
            Assert.True(windows.IsDialogOpen());
            windows.HideDialog(Unity.Viewmodels.PopupViewModel.DialogResult.OK);

            Assert.False(windows.IsDialogOpen());
            Assert.Equal(new[] { "first OK" }, results);
        }

        [Fact]
        public void SelectingAUnitHighlightsItsFieldsAndDeselectingFadesThemOut()
        {
            var app = LoadedScene(Map8x4);
            var highlights = Add<HighlightRenderComponent>("Highlights");
            highlights.OverlayMaterial = Mat("BW/Highlight");
            highlights.OutlineMaterial = Mat("BW/Outline");
            foreach (Core.Highlights.HighlightType type in Enum.GetValues(typeof(Core.Highlights.HighlightType)))
                highlights.HighlightProps.Add(new HighlightRenderComponent.HighlightProperties { Type = type, Speed = 10, MaxDelay = 1 });
            Frames(2);
            // The private list of dynamic jobs is read live, so the later checks see jobs added or
            // removed by frames.
            var jobs = (System.Collections.IList)typeof(HighlightRenderComponent).GetField("_dynamicJobs", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(highlights);

            // Starter starts the move mode for the current human's selected unit.
            app.Game.Units.OnUnitSelected += (sender, e) =>
            {
                // Deselection passes a null unit, which ends the current input mode.
                if (e.Unit == null) app.Input.StopInputMode();
                else app.Input.startInputMode(new Core.Input.Touch.MoveUnitInputMode(e.Unit, app.Game.Units, app.Game.Map));
            };
            var unit = app.Game.Units.GetUnitById(1);
            // The reachable fields are taken before the selection so the overlay can be compared
            // against them.
            var reachable = unit.Modules.FindFirst<Core.Units.Modules.MovementModule>().FindReachableFields();
            app.Game.Map.SelectHex(unit.Placement.Position);
            Frames(2);

            // One overlay of the fields the unit can reach, a hex fan each.
            var job = Assert.Single(jobs.Cast<object>());
            // The job's type is not named here, so its public Owner field and its private mesh
            // source are read by reflection.
            var set = (Core.Highlights.HighlightSet)job.GetType().GetField("Owner").GetValue(job);
            var meshes = (IMeshSource)job.GetType().GetField("_meshesSource", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(job);
            Assert.Equal(Core.Highlights.HighlightType.ACCESSABLE, set.Type);
            // Each reachable field adds one seven-vertex fan to the overlay.
            Assert.Equal(reachable.Count * 7, meshes.Sum(mesh => mesh.vertices.Length));

            // Tapping an empty field deselects the unit: the overlay fades out and is dropped.
            app.Game.Map.SelectHex(new Hex(6, 2));
            // Right after deselection the overlay's job is still there while it fades; 40 frames,
            // two seconds, are enough for it to be removed.
            Assert.Single(jobs.Cast<object>());
            Frames(40);
            Assert.Empty(jobs);
        }

        [Fact]
        public void FogFadesOutAtCornersTouchingAVisibleField()
        {
            // Needs no scene: an empty manifest is enough for a processor that the visibility
            // layer can use.
            var processor = new GameInstance(new ManifestData()).Processor;
            var layer = new Core.Layers.VisibilityLayer(3, 1, true, false, processor);
            layer[2, 0].AlwaysVisible = true;
            // The mesh covers only field (1,0), with its fog neighbour (2,0) always visible.
            var source = new FadingHexMeshSource(new[] { new Hex(1, 0) }, 1f, layer, 0.5f, true);

            Mesh mesh = source.Single();
            var alphas = mesh.colors32.Select(c => c.a).ToArray();
            Assert.Equal(255, alphas[0]);
            // The visible field (2,0) lies north-east of the low field (1,0): corners 1 and 2
            // touch it and grow by the overlap; fields beyond the map count as fogged.
            Assert.Equal(new byte[] { 255, 0, 0, 255, 255, 255 }, alphas.Skip(1).ToArray());
            // Corner 2 lies 1 + 0.5 = 1.5 from the centre, the unit fan grown by the overlap.
            Assert.Equal(1.5f, (mesh.vertices[2] - mesh.vertices[0]).magnitude, 3);
        }

        [Fact]
        public void ProjectileSplineEasesInAlongTheArc()
        {
            var line = new[] { Vector3.zero, new Vector3(4, 0, 0) };

            // Eased in, half the time covers 0.5² = 0.25 of the length, giving x = 1; eased out it
            // covers 1 − 0.5² = 0.75, giving x = 3.
            Assert.Equal(1f, Spline.Interp(line, 0.5f, EasingType.Quadratic, true, false).x, 4);
            Assert.Equal(3f, Spline.Interp(line, 0.5f, EasingType.Quadratic, false, true).x, 4);
            // Linear over three points at half time gives (1,1,0), the same as the quadratic
            // Bézier through these control points: 0.5·(1,2,0) + 0.25·(2,0,0).
            Vector3 top = Spline.Interp(new[] { Vector3.zero, new Vector3(1, 2, 0), new Vector3(2, 0, 0) }, 0.5f, EasingType.Linear, false, false);
            Assert.Equal(new Vector3(1, 1, 0), top);
        }

        [Fact]
        public void RegistryHandsOutTheEntriesOfOverlappingRegionsWithTheFlags()
        {
            // With two by two regions of size 10, the points (0,0), (15,0) and (15,15) land in
            // three different regions, and only the last one is given flag 1.
            var registry = new SpatialRegistry<string>(2, 2, 10);
            registry[registry.GetRegionID(0, 0)].Add("top left");
            registry[registry.GetRegionID(15, 0)].Add("top right");
            registry[registry.GetRegionID(15, 15)].Add("bottom right");
            registry.SetFlags(registry.GetRegionID(15, 15), 1);

            // The expected entries are compared as a sequence, so their order matters as well as
            // which regions the rectangle overlaps.
            Assert.Equal(new[] { "top right", "bottom right" }, registry.GetEntries(new Pixelpracht.Geometry2D.Rectangle2D(12, 0, 5, 20), 0));
            // Querying with flag 1 leaves out the unflagged regions, even though the rectangle
            // covers all of them.
            Assert.Equal(new[] { "bottom right" }, registry.GetEntries(new Pixelpracht.Geometry2D.Rectangle2D(0, 0, 20, 20), 1));
        }
    }
}
