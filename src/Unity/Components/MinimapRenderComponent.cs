/*
 * Draws a top-down minimap of the hex map through its own orthographic camera, using disposable
 * render jobs for terrain, units and streets, plus an outline of the main view. Game events (map
 * load, ground changes, visibility changes, turn start, visible unit moves) and the Set* toggles
 * only raise ForceRebuild. UpdateComponent then rebuilds all jobs in Rebuild and draws them in
 * Render. A view change instead replaces only the outline job and marks the component dirty.
 * InitializeComponent must succeed first, because it finds the unit manager and game view,
 * subscribes the handlers and creates the materials that every job uses.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Layers;
using UnityEngine;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Unity.ScriptableObjects;
using GalsaNia.BW.Game.Unity.Terrain;
using GalsaNia.BW.Game.Unity.Extensions;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/Rendering/Minimap")]
    public class MinimapRenderComponent : GameComponent
    {        
        // parameters:
        public bool AlwaysRebuild = false; // debug
        public bool ForceRebuild = false;
        /// <summary>
        /// Scales of the black outline quad and the coloured core quad drawn per unit, relative to
        /// the hex edge. With 1.0 and 0.8, a 0.2-wide black rim shows around the core. Facilities
        /// use both values times 1.5.
        /// </summary>
        public float UnitBoundarySize = 1.0f, UnitCoreSize = 0.8f;
        public float StreetWidth = 0.3f;
        /// <summary>
        /// Scales the view outline's line width with the camera's orthographic size, so the outline
        /// keeps a similar thickness on screen whatever the map size.
        /// </summary>
        public float CameraGuideStrength = 0.05f;
        /// <summary>
        /// Maps whose larger side is below this use per-hex coloured meshes. Larger maps use a
        /// texture with one pixel per hex.
        /// </summary>
        public int FastGroundThreshold = 50;
        public Color StreetColor = Color.gray;
        public Color ViewGizmoColor = Color.cyan;

        public Material Material;
        public Material TerrainTexMaterial;
        /// <summary>
        /// Copies of Material that differ only in render queue, which fixes the draw order of the
        /// layers.
        /// </summary>
        private Material _terrainMat, _streetsMat, _unitMat, _viewGizmoMat;

        // internal states:
        List<RenderJob> _minimapRenderJobs = new List<RenderJob>();
        /// <summary>
        /// Set on view changes. Together with ForceRebuild, it decides whether the camera is
        /// enabled and Render runs.
        /// </summary>
        bool _isDirty = false;
        GameViewComponent _view = null;
        UnitManagerComponent _unitMgrComponent = null;

        public bool ShowUnits = true;
        public bool ShowBuildings = true;
        public bool ShowStreets = true;
        public bool ShowTerrain = true;

        Pixelpracht.Geometry2D.Rectangle2D _lastGizmoPos = default(Pixelpracht.Geometry2D.Rectangle2D);
        float _lineWidth = 0;
        RenderJob _viewGizmo;

        public Camera Camera;

        public override bool IsUpdateRequired
        {
            get
            {
                return base.IsUpdateRequired;
            }
        }

        /// <summary>
        /// Returns false without subscribing to any event if the unit manager or the game view is
        /// missing. Material and TerrainTexMaterial must already be assigned, since CreateMaterials
        /// reads both.
        /// </summary>
        public override bool InitializeComponent()
        {
            base.InitializeComponent();
            
            _unitMgrComponent = GameApp.Components.Find<UnitManagerComponent>();
            _view = GameApp.Components.Find<GameViewComponent>();

            if (_unitMgrComponent == null || _view == null)
            {
                return false;
            }

            Game.Map.OnMapLoaded += OnMapLoaded;
            Game.Map.Visibility.CurrentVisiblityChanged += OnVisiblityChanged;
            Game.Map.Grounds.OnAreaChanged += OnMapChanged;
            Game.Processor.TurnStarted += OnTurnStarted;
            Game.Map.Trigger.Global.UnitEntered += OnUnitChangedPosition;
            Game.Map.Trigger.Global.UnitLeft += OnUnitChangedPosition;
            _view.ViewChanged += OnViewChanged;

            CreateMaterials();

            return true;
        }

        /// <summary>
        /// Unsubscribes every handler that InitializeComponent added. _view is used before it is
        /// cleared, so this expects a successful initialization.
        /// </summary>
        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();
            _unitMgrComponent = null;
            _view.ViewChanged -= OnViewChanged;
            _view = null;

            Game.Map.OnMapLoaded -= OnMapLoaded;
            Game.Map.Visibility.CurrentVisiblityChanged -= OnVisiblityChanged;
            Game.Map.Grounds.OnAreaChanged -= OnMapChanged;            
            Game.Processor.TurnStarted -= OnTurnStarted;
            Game.Map.Trigger.Global.UnitEntered -= OnUnitChangedPosition;
            Game.Map.Trigger.Global.UnitLeft -= OnUnitChangedPosition;

        }

        /// <summary>
        /// Render queues rise from Overlay: the terrain texture sits at Overlay, then hex terrain,
        /// streets, units and the view outline at +1 to +4, so each later layer draws over the
        /// earlier ones.
        /// </summary>
        private void CreateMaterials()
        {
            TerrainTexMaterial.renderQueue = (int)RenderQueue.Overlay;
            _terrainMat = new Material(Material);
            _terrainMat.renderQueue = (int)(RenderQueue.Overlay + 1);
            _streetsMat = new Material(Material);
            _streetsMat.renderQueue = (int)(RenderQueue.Overlay + 2);
            _unitMat = new Material(Material);
            _unitMat.renderQueue = (int)(RenderQueue.Overlay + 3);
            _viewGizmoMat = new Material(Material);
            _viewGizmoMat.renderQueue = (int)(RenderQueue.Overlay + 4);
        }

        /// <summary>
        /// Each toggle only sets its flag and ForceRebuild; the next UpdateComponent rebuilds the
        /// jobs with the new setting.
        /// </summary>
        public void SetShowUnits(bool enabled)
        {
            this.ShowUnits = enabled;
            this.ForceRebuild = true;
        }

        public void SetShowBuildings(bool enabled)
        {
            this.ShowBuildings = enabled;
            this.ForceRebuild = true;
        }
        public void SetShowStreets(bool enabled)
        {
            this.ShowStreets = enabled;
            this.ForceRebuild = true;
        }

        public void SetShowTerrain(bool enabled)
        {
            this.ShowTerrain = enabled;
            this.ForceRebuild = true;
        }

        private void OnMapChanged (object sender, GalsaNia.BW.Game.Core.AreaChangeEventArgs e)
        {
            ForceRebuild = true;
        }

        private void OnMapLoaded(object sender, EventArgs e)
        {
            ForceRebuild = true;
        }


        private void OnTurnStarted(object sender, GalsaNia.BW.Game.Core.Game.GameProcessorEventArgs e)
        {
            ForceRebuild = true;
        }

        /// <summary>
        /// Cached sets read by AddUnitQuads and AddStreetHexes. They stay null until the first
        /// visibility change; if none has come yet, Rebuild fills them.
        /// </summary>
        HashSet<Hex> visible = null;
        HashSet<Hex> discoveredStreets = null;
        /// <summary>
        /// Recomputes both sets. visible keeps entries that are both visible and discovered;
        /// discoveredStreets keeps discovered entries that also appear among street values greater
        /// than zero.
        /// </summary>
        private void OnVisiblityChanged(object sender, EventArgs e)
        {
            ForceRebuild = true;
            visible = new HashSet<Hex>(Game.Map.Visibility.CurrentLayer.Where(p => p.Visible && p.Discovered));
            var discovered = Game.Map.Visibility.CurrentLayer.Where(p => p.Discovered);
            var streets = Game.Map.Streets.Where(p => p > 0);
            discoveredStreets = new HashSet<Hex>(discovered.Intersect(streets));
        }

        private void OnUnitChangedPosition(object sender, GalsaNia.BW.Game.Core.Layers.UnitFieldEventArgs e)
        {
            // A unit move triggers a rebuild only when the owner is not a LocalAI player and the
            // field is visible in the current layer.
            if (e.Unit.OwnerPlayer.PlayerType != GalsaNia.BW.Game.Core.Game.PlayerType.LocalAI && Game.Map.Visibility.CurrentLayer.IsVisible(e.Field))
                ForceRebuild = true;
        }

        public Texture2D _groundTex = null;

        public override void UpdateComponent(float dt)
        {
            if (AlwaysRebuild) ForceRebuild = true;
            // Rebuild needs the current visibility layer. Without one, the existing jobs are
            // rendered unchanged.
            if (ForceRebuild && Game.Map.Visibility.CurrentLayer != null)
                Rebuild();
            if (ForceRebuild || _isDirty)
            {
                // The camera stays enabled only on frames that render; on all other frames it is
                // switched off.
                Camera.enabled = true;
                Render();
            }
            else
                Camera.enabled = false;
            // Cleared after every frame, which also drops the flag that Rebuild raises when it
            // calls OnVisiblityChanged itself.
            ForceRebuild = false;
        }

        private void OnViewChanged(object sender, EventArgs e)
        {
            _isDirty = true;
            UpdateViewGizmo();
        }

        /// <summary>
        /// The outline job is replaced rather than updated, and the old one is disposed first.
        /// </summary>
        private void UpdateViewGizmo()
        {
            if (_viewGizmo != null)
                _viewGizmo.Dispose();

            LineMeshSource meshSrc = new LineMeshSource();
            float mul = 3f * Camera.orthographicSize * CameraGuideStrength;
            Color col = Color.black;
            // Two passes over the same four corners: first black lines three times as wide, then
            // ViewGizmoColor lines on top, leaving a black border around the coloured outline.
            // With orthographic size 10 and strength 0.05, the widths are 1.5 and 0.5.
            for (int i = 0; i < 2; i++)
            {
                meshSrc.PushLine(_view.TopLeftWorld, _view.TopRightWorld, col, mul);
                meshSrc.PushLine(_view.TopRightWorld, _view.BottomRightWorld, col, mul);
                meshSrc.PushLine(_view.BottomRightWorld, _view.BottomLeftWorld, col, mul);
                meshSrc.PushLine(_view.BottomLeftWorld, _view.TopLeftWorld, col, mul);
                mul = Camera.orthographicSize * CameraGuideStrength;
                col = ViewGizmoColor;
            }

            _viewGizmo = new RenderJob(meshSrc, _viewGizmoMat, false, LayerMask.NameToLayer("Minimap"));
        }

        private void Render()
        {
            // Every job is drawn through the minimap camera with the component's own position and
            // rotation at unit scale; the outline is drawn last.
            Matrix4x4 m = new Matrix4x4();
            m.SetTRS(this.gameObject.transform.position + new Vector3(0,0,0), gameObject.transform.rotation, Vector3.one);
            foreach(RenderJob job in _minimapRenderJobs)
            {
                job.Render(Camera, m, false);
            }
            if (_viewGizmo != null)
                _viewGizmo.Render(Camera, m, false);
        }

        /// <summary>
        /// Dims a colour for ground that is discovered but not currently visible.
        /// </summary>
        private Color GetFogColor(Color baseColor)
        {
            var col = baseColor.toPixelprachtColor();
            // decrease saturation, decrease brightness, increase blue
            col.Saturation *= .3;
            col.Brighness *= .5;
            col.Blue += .2;
            
            return col.ToUnityColor();
        }

        private Color GetBuildingColor(Color baseColor)
        {
            var col = baseColor.toPixelprachtColor();
            // increase saturation, increase brightness
            col.Saturation *= 2.0;
            col.Brighness *= 1.5;            
            return col.ToUnityColor();
        }

        /// <summary>
        /// Disposes and drops every previous job before building new ones, so repeated rebuilds do
        /// not pile up meshes.
        /// </summary>
        private void Rebuild()
        {
            foreach (RenderJob job in _minimapRenderJobs)
            {
                job.Dispose();
            }
            _minimapRenderJobs.Clear();

            // Map extent in world units, for hex columns spaced 1.5 apart and rows spaced sqrt(3)
            // apart. A 10 by 10 map gives 15 by about 17.32. That yields an orthographic size of
            // about 8.66, covering the larger side, and a camera centred over the map at (7.5, 1,
            // -8.66).
            float width = Game.Map.Width * 3/2f;
            float height = Game.Map.Height * Mathf.Sqrt(3) / 2 * 2;

            Camera.orthographic = true;
            Camera.orthographicSize = Mathf.Max(width,height) / 2f  ;
            Camera.transform.localPosition = new Vector3(width / 2f, 1f, height / -2f);

            ColorHexMeshSource meshSrc;
            int layer = LayerMask.NameToLayer("Minimap");
            if (ShowTerrain)
            {
                // A 40 by 60 map has a larger side of 60, which is not below the default 50, so it
                // takes the texture path.
                if (Math.Max(Game.Map.Width, Game.Map.Height) < FastGroundThreshold)
                {
                    meshSrc = new ColorHexMeshSource() { Name = "Minimap Terrain" };
                    AddTerrainHexesFast(meshSrc);
                    _minimapRenderJobs.Add(new RenderJob(meshSrc, _terrainMat, false, layer));
                }
                else
                {
                    UpdateGroundTexture ();
                    _minimapRenderJobs.Add (CreateTerrainTexRenderJob ());
                }                
            }

            // The unit and street stages below read the cached sets, so they are filled here if no
            // visibility event has arrived yet.
            if (visible == null || discoveredStreets == null)
                OnVisiblityChanged(this, EventArgs.Empty);

            // units
            meshSrc = new ColorHexMeshSource() { Name = "Minimap Units" };
            // The unit job is always built, even with ShowUnits and ShowBuildings both off; in
            // that case AddUnitQuads pushes nothing.
            AddUnitQuads(meshSrc);
            _minimapRenderJobs.Add(new RenderJob(meshSrc, _unitMat, false, layer));

            // streets
            if (ShowStreets)
            {
                var streetMeshSrc = new LineMeshSource();
                AddStreetHexes(streetMeshSrc);
                _minimapRenderJobs.Add(new RenderJob(streetMeshSrc, _streetsMat, false, layer));
            }
        }

        /// <summary>
        /// Points TerrainTexMaterial at the shared ground texture and stretches it over a quad from
        /// hex (-1, -1) to hex (Width, Height).
        /// </summary>
        private RenderJob CreateTerrainTexRenderJob()
        {
            int layer = LayerMask.NameToLayer ("Minimap");
            TerrainTexMaterial.mainTexture = _groundTex;
            var meshSrc = new TexturedQuadMeshSource(new Hex (-1, -1), new Hex (Game.Map.Width, Game.Map.Height));
            return new RenderJob(meshSrc, TerrainTexMaterial, false, layer);
        }

        /// <summary>
        /// The texture is recreated only when it is missing or its size differs from the map;
        /// otherwise its pixels are overwritten in place.
        /// </summary>
        private void UpdateGroundTexture()
        {
            int width = Game.Map.Width;
            int height = Game.Map.Height;
            if (_groundTex == null || _groundTex.width != width || _groundTex.height != height)
            {
                _groundTex = new Texture2D(Game.Map.Width, Game.Map.Height, TextureFormat.ARGB32, false)
                {
                    name = "Minimap terrain texture"
                };
            }

            var vis = Game.Map.Visibility.CurrentLayer;
            var grounds = Game.Map.Grounds;
            // Colour lookups by ground ID for visible and fogged hexes. Every ground ID on the map
            // needs a VisualGround entry, or the indexing below throws.
            var mapIDColors = new Dictionary<int, Color>();
            var mapIDColorsFog = new Dictionary<int, Color>();
            foreach (var obj in ResourceCache.Get<VisualGround>("Terrain"))
            {
                mapIDColors[obj.MapID] = obj.MinimapColor;
                mapIDColorsFog[obj.MapID] = GetFogColor(obj.MinimapColor);
            }

            var pixels = _groundTex.GetPixels32();
            int p = 0;
            Color32 blackColor = new Color32 (0, 0, 0, 255);
            var h = new Hex();
            // Rows are written from the highest Y downward while p runs from the start of the
            // pixel array, which Unity stores bottom row first. As a result, map row 0 ends up at
            // the top of the texture.
            for (h.Y = height - 1; h.Y >= 0; h.Y--)
            {
                for (h.X = 0; h.X < width; h.X++)
                {
                    var visNode = vis[h];
                    if (!visNode.Discovered)
                    {
                        // Undiscovered hexes become opaque black here, whereas the mesh path
                        // simply skips them.
                        pixels[p++] = blackColor;
                    }
                    else if (visNode.Visible)
                    {                        
                        pixels[p++] = (Color32)mapIDColors[grounds[h]];
                    }
                    else
                    {
                        pixels[p++] = (Color32)mapIDColorsFog[grounds[h]];
                    }
                }
            }

            _groundTex.SetPixels32(pixels);            
            // Apply uploads the changed pixels to the GPU; without it, the new colours would not
            // show.
            _groundTex.Apply();
        }

        /// <summary>
        /// Team names are parsed as integers with the invariant culture, so a non-numeric team name
        /// throws FormatException.
        /// </summary>
        private void AddUnitQuads(ColorHexMeshSource meshSrc)
        {
            string[] fractionNames = Game.Units.GetTeams().ToArray();
            for (int i = 0; i < fractionNames.Count(); i++)
            {
                var team = Int32.Parse(fractionNames[i], CultureInfo.InvariantCulture);
                Color col = this._unitMgrComponent.GetUnitColor(team);
                Color buildingCol = GetBuildingColor(col);
                foreach (var unit in Game.Units.GetUnitsOfTeam(team))
                {
                    var position = unit.Placement.Position;
                    // A unit is drawn only on a hex in the visible set, and only when it is not
                    // hidden for the current layer's team.
                    if (visible.Contains(position) && !unit.IsHiddenFor(Game.Map.Visibility.CurrentLayer.Team))
                    {
                        if (unit.IsFacility() && ShowBuildings)
                        {
                            // The black quad goes first and the smaller coloured quad over it,
                            // forming a rim. Facilities use the brighter building colour at 1.5
                            // times the size.
                            meshSrc.PushQuad(position, Color.black, GameComponent.HexEdge, UnitBoundarySize * 1.5f);
                            meshSrc.PushQuad(position, buildingCol, GameComponent.HexEdge, UnitCoreSize * 1.5f);
                        }
                        else if (ShowUnits && !unit.IsFacility())
                        {
                            meshSrc.PushQuad(position, Color.black, GameComponent.HexEdge, UnitBoundarySize);
                            meshSrc.PushQuad(position, col, GameComponent.HexEdge, UnitCoreSize);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// Only three of the six neighbour directions are checked per hex, so a segment shared by
        /// two street hexes is pushed once rather than twice. The neighbour only needs a street
        /// value above zero.
        /// </summary>
        private void AddStreetHexes(LineMeshSource meshSrc)
        {
            foreach (Hex hex in discoveredStreets)
            {
                for (int i = 0; i < 3; i++)
                {
                    Hex neighbour = hex.GetNeighbour((SegmentDirection)i);
                    int streetInt = Game.Map.Streets[neighbour];
                    if (streetInt > 0)
                    {
                        meshSrc.PushHexLine(hex, neighbour, StreetColor, StreetWidth, GameComponent.HexEdge);
                    }
                }
            }
        }

        private void AddTerrainHexesFast(ColorHexMeshSource meshSrc)
        {
            var vis = Game.Map.Visibility.CurrentLayer;
            var grounds = Game.Map.Grounds;
            var mapIDColors = new Dictionary<int, Color>();
            var mapIDColorsFog = new Dictionary<int, Color>();
            foreach (var obj in ResourceCache.Get<VisualGround>("Terrain"))
            {
                mapIDColors[obj.MapID] = obj.MinimapColor;
                mapIDColorsFog[obj.MapID] = GetFogColor(obj.MinimapColor);
            }
            // Undiscovered hexes get no geometry at all. Discovered ones become full-size hexes in
            // their normal or fog colour.
            foreach (Hex h in grounds.Keys)
            {
                var visNode = vis[h];
                if (!visNode.Discovered)
                {
                    continue;   
                }
                else if (visNode.Visible)
                {
                    meshSrc.PushHex(h, mapIDColors[grounds[h]], GameComponent.HexEdge, 1f);
                }
                else
                {
                    meshSrc.PushHex(h, mapIDColorsFog[grounds[h]], GameComponent.HexEdge, 1f);
                }
            }
        }

        /// <summary>
        /// Takes a point normalised to 0..1 with y counted from the top, converts it to camera
        /// pixels and intersects the ray with the y = 0 plane. On a 200 by 100 camera, (0.5, 0.25)
        /// becomes pixel (100, 75).
        /// </summary>
        public Vector3 GetWorldPosFromMinimapPoint(Vector2 screenPoint)
        {
            Plane p = new Plane(Vector3.up, default(Vector3));
            Ray ray = Camera.ScreenPointToRay(new Vector2(screenPoint.x * Camera.pixelWidth, (1f - screenPoint.y) * Camera.pixelHeight));
            float enter;
            p.Raycast(ray, out enter);
            return ray.GetPoint(enter);
        }
    }
}
