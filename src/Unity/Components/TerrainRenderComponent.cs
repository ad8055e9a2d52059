/*
 * Builds and maintains the terrain's look from the map's ground grid: a per-corner height field,
 * ground meshes with texture-atlas offsets, foliage scatter meshes, and shader values shared with
 * the water layer and map objects. InitializeComponent fills the atlas table, subscribes to ground
 * and visibility changes and loads the VisualGround assets that every later step looks up by
 * ground id. A ground change only sets ForceRebuild. Rebuild then recreates the topography, pushes
 * water and grid settings to the materials, and computes heights and normals in UpdateHexGrid
 * before RebuildMeshes reads them. It finally re-syncs map object materials. ShowGrid starts a
 * short fade that Update drives frame by frame through SetGridProperties.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.MapObjects;
using GalsaNia.BW.Game.Unity.MathUtils;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Unity.ScriptableObjects;
using GalsaNia.BW.Game.Unity.Terrain;
using UnityEngine;
using Color = UnityEngine.Color;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Renders the terrain for the current map through the RenderComponent region and render-job
    /// machinery, and answers height, normal and scene-position queries per hex field.
    /// </summary>
    [AddComponentMenu("GalsaNia/Battleworlds/Rendering/Terrain")]
    public class TerrainRenderComponent : RenderComponent
    {
        public static readonly float HEXAGON_HEIGHT = Mathf.Sqrt(3);
        /// <summary>
        /// Equals sqrt(3)/3, about 0.577; used as the vertical scale of the _GridTex texture on the
        /// water and ground materials.
        /// </summary>
        private static float HEX_HEIGHT = (Mathf.Sqrt(3) * 1 / 3);
        /// <summary>
        /// Grid colour while the grid is shown; hiding it fades to black instead.
        /// </summary>
        private static Color HEX_GRID_COLOR = new Color(110 / 255.0f, 115 / 255.0f, 120 / 255.0f);

        //duration of grid fade in/ fade out
        private static float GRID_ANIMATION_DURATION = 0.15f;

        /// <summary>
        /// Passed on to transition meshes in PushTransitions.
        /// </summary>
        public float Overlap = 0;
        /// <summary>
        /// World-space size of one texture repeat; handed to hex meshes and to map object shaders
        /// as _TexWorldUnits.
        /// </summary>
        public float TextureWorldUnits = 12;

        /// <summary>
        /// VisualGround assets keyed by MapID, filled by LoadVisualGrounds; every height and
        /// material lookup goes through it, and lookups of unknown ids throw.
        /// </summary>
        private Dictionary<int, VisualGround> _visualGrounds = new Dictionary<int, VisualGround>();

        /// <summary>
        /// Atlas UV origin per ground id; several ids can share one tile.
        /// </summary>
        private Dictionary<int, Vector2> groundAtlasOffsets;

        //The topography holds the vertex positions and normal vectors
        private MapTopography _topography = null;
        public List<float> terrainHeights = new List<float>();

        public Vector3 FocusPosition;
        /// <summary>
        /// Blend for the field centre between the field's own height (1) and the average of its
        /// corner heights (0); clamped to 0..1 in UpdateHexGrid.
        /// </summary>
        public float terrainHeightMidFactor = 1.0f;

        public Transform waterLayer = null;
        public float WaterHeightOffset = 0;
        /// <summary>
        /// Fraction of the step up that is added as extra height at a corner where both adjacent
        /// neighbours are higher than the field.
        /// </summary>
        public float NarrowCornerElevation = 0.2f;

        //the size of the transition between terrain and cliffs
        public float cutoutWidth = 10;
        public float cutoutHeight = 10;

        /// <summary>
        /// Shared by every ground hex mesh; its renderQueue is reset on every rebuild.
        /// </summary>
        public Material groundMaterial;

        /// <summary>
        /// Atlas layout in pixels (texture size and borders) plus tiles per row, used by
        /// getGroundsAtlasOffsetFor.
        /// </summary>
        private int atlasSize = 2048;
        private int atlasBorder = 8;
        private int tileBorder = 4;
        private int numTilesPerRow = 6;

        private HexFieldMap GroundMap
        {
            get { return Game.Map.Grounds; }
        }

        /// <summary>
        /// Returns false without subscribing when base initialization fails. Otherwise it fills the
        /// atlas table and subscribes to ground and visibility changes, which DeinitializeComponent
        /// removes again. It then loads the VisualGrounds and sets the water layer's grid look.
        /// </summary>
        public override bool InitializeComponent()
        {
            if (!base.InitializeComponent()) return false;
            InitializeGroundsAtlasCoordinates();

            Game.Map.Grounds.OnAreaChanged += OnMapChanged;
            Game.Map.Visibility.CurrentVisiblityChanged += OnCurrentVisiblityChanged;

            LoadVisualGrounds();

            if (waterLayer != null)
            {
                waterLayer.renderer.sharedMaterial.SetColor("_GridColor", Color.black);
                waterLayer.renderer.sharedMaterial.SetTextureOffset("_GridTex", new Vector2(-0.005f, -0.035f));
                waterLayer.renderer.sharedMaterial.SetTextureScale("_GridTex", new Vector2(1.0f / 3.0f, HEX_HEIGHT));
            }
            return true;
        }

        private void InitializeGroundsAtlasCoordinates()
        {
            // Maps ground ids to atlas tiles 0 to 27, with chained assignments letting several ids
            // use one tile; an id missing here is drawn with offset (0,0) and logs a warning in
            // RebuildMeshes.
            groundAtlasOffsets = new Dictionary<int, Vector2>();
            groundAtlasOffsets[5] = getGroundsAtlasOffsetFor(0);
            groundAtlasOffsets[10] = getGroundsAtlasOffsetFor(1);
            groundAtlasOffsets[15] = getGroundsAtlasOffsetFor(2);
            groundAtlasOffsets[20] = getGroundsAtlasOffsetFor(3);
            groundAtlasOffsets[25] = getGroundsAtlasOffsetFor(4);
            groundAtlasOffsets[100] = getGroundsAtlasOffsetFor(5);

            groundAtlasOffsets[200] = groundAtlasOffsets[205] = groundAtlasOffsets[210] = getGroundsAtlasOffsetFor(6);
            groundAtlasOffsets[108] = getGroundsAtlasOffsetFor(7);
            groundAtlasOffsets[110] = getGroundsAtlasOffsetFor(8);
            groundAtlasOffsets[120] = getGroundsAtlasOffsetFor(9);
            
            groundAtlasOffsets[215] = getGroundsAtlasOffsetFor(10);
            groundAtlasOffsets[220] = getGroundsAtlasOffsetFor(11);
            groundAtlasOffsets[225] = getGroundsAtlasOffsetFor(12);
            groundAtlasOffsets[230] = getGroundsAtlasOffsetFor(13);
            groundAtlasOffsets[231] = getGroundsAtlasOffsetFor(14);
            groundAtlasOffsets[232] = getGroundsAtlasOffsetFor(15);
            groundAtlasOffsets[233] = getGroundsAtlasOffsetFor(16);
            groundAtlasOffsets[235] = getGroundsAtlasOffsetFor(17);
            groundAtlasOffsets[236] = groundAtlasOffsets[237] = getGroundsAtlasOffsetFor(18);
            groundAtlasOffsets[255] = getGroundsAtlasOffsetFor(19);
            groundAtlasOffsets[260] = groundAtlasOffsets[265] = getGroundsAtlasOffsetFor(20);
            groundAtlasOffsets[266] = getGroundsAtlasOffsetFor(21);
            groundAtlasOffsets[267] = getGroundsAtlasOffsetFor(22);
            groundAtlasOffsets[270] = getGroundsAtlasOffsetFor(23);
            groundAtlasOffsets[275] = getGroundsAtlasOffsetFor(24);
            groundAtlasOffsets[105] = groundAtlasOffsets[280] = getGroundsAtlasOffsetFor(25);
            groundAtlasOffsets[400] = groundAtlasOffsets[405] = getGroundsAtlasOffsetFor(26);
            groundAtlasOffsets[410] = groundAtlasOffsets[415] = getGroundsAtlasOffsetFor(27);
        }

        /// <summary>
        /// Converts a tile index into the UV of that tile's corner in the atlas. Example, index 7
        /// with six tiles per row: row 1 and column 1 give (1/6, 1/6). Scaling by 2040/2048 and
        /// adding the 4/2048 tile border gives about (0.168, 0.168). Flipping v gives (0.168,
        /// 0.832), so row 0 sits at the top of the texture.
        /// </summary>
        private Vector2 getGroundsAtlasOffsetFor( int index)
        {
            int row = index / numTilesPerRow;
            int column = index % numTilesPerRow;
            Vector2 pos = new Vector2((float)column / numTilesPerRow, (float)row / numTilesPerRow);
            pos = pos * ((atlasSize - atlasBorder) / (float)atlasSize) + new Vector2(tileBorder / (float)atlasSize,tileBorder / (float)atlasSize);
            pos = new Vector2(pos.x , 1 - pos.y);
            return pos;
        }

        /// <summary>
        /// Undoes the subscriptions from InitializeComponent so the map no longer calls back into
        /// this component.
        /// </summary>
        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();
            Game.Map.Grounds.OnAreaChanged -= OnMapChanged;
            Game.Map.Visibility.CurrentVisiblityChanged -= OnCurrentVisiblityChanged;
        }

        /// <summary>
        /// A visibility change only re-syncs map object materials; terrain meshes stay as they are.
        /// </summary>
        private void OnCurrentVisiblityChanged(object sender, EventArgs e)
        {
            SyncObjectMaterials();
        }

        /// <summary>
        /// Drives the grid fade started by ShowGrid; does nothing while no fade is running.
        /// </summary>
        private void Update()
        {
            if (_gridAnimated)
            {
                var time = Time.time;
                // During the 0.15 s fade, offset and RGB are interpolated linearly; e.g. 0.075 s
                // after the start, t is 0.5 and each channel sits halfway between start and
                // target.
                if (time <= _gridStartTime + GRID_ANIMATION_DURATION)
                {
                    // interpolation
                    float t = (time - _gridStartTime) / GRID_ANIMATION_DURATION;
                    // t is clamped only from below; the upper end is handled by the else branch,
                    // which snaps to the target and ends the fade.
                    t = t < 0 ? 0 : t;
                    _gridOffset = (1 - t) * _gridStartOffset + t * _gridTargetOffset;
                    _gridColor.r = (1 - t) * _gridStartColor.r + t * _gridTargetColor.r;
                    _gridColor.g = (1 - t) * _gridStartColor.g + t * _gridTargetColor.g;
                    _gridColor.b = (1 - t) * _gridStartColor.b + t * _gridTargetColor.b;
                }
                else
                {
                    _gridOffset = _gridTargetOffset;
                    _gridColor = _gridTargetColor;
                    _gridAnimated = false;
                }

                // Pushed to the materials on each frame of the fade, including the final snapping
                // frame.
                SetGridProperties(_gridOffset, _gridColor);
            }
        }

        /// <summary>
        /// Only marks the component for rebuild; no mesh work happens inside the map event.
        /// </summary>
        protected virtual void OnMapChanged(object sender, AreaChangeEventArgs e)
        {
            ForceRebuild = true;
        }

        private void LoadVisualGrounds()
        {
            // An entry with a repeated MapID overwrites the earlier one, so the last loaded asset
            // wins.
            foreach (var visualGround in ResourceCache.Get<VisualGround>("Terrain"))
            {
                _visualGrounds[visualGround.MapID] = visualGround;
            }
        }

        /// <summary>
        /// Step order matters: the topography is recreated at the map's size, UpdateHexGrid fills
        /// its heights and normals, and only then does RebuildMeshes build the hex meshes that read
        /// it.
        /// </summary>
        protected override void Rebuild()
        {
            // An empty map keeps the previous topography and meshes.
            if (GroundMap.Width == 0 || GroundMap.Height == 0) return;

            _topography = new MapTopography(GroundMap.Width, GroundMap.Height);

            // update materials
            SyncWaterMaterials();

            UpdateHexGrid();

            RebuildMeshes((int)RenderQueue.TERRAIN_BASE, RegionFlags.Any);
            SyncObjectMaterials();
        }
        
        private void SyncObjectMaterials()
        {
            //Sync Object materials
            var objectManager = GameApp.Components.Find<MapObjectManagerComponent>();
            var renderers      = objectManager.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
                // Sprite renderers are skipped; every other renderer under the object manager is
                // passed to UpdateObjectMaterial.
                if (r is SpriteRenderer) continue; // 2D gui sprite in child
                UpdateObjectMaterial(r.gameObject);
            }
        }

        /// <summary>
        /// Builds one ground mesh per selected region holding the fields of every ground type, plus
        /// one foliage scatter mesh per foliage ground and region.
        /// </summary>
        private void RebuildMeshes(int baseRenderQueue, RegionFlags flags)
        {
            int renderQueue = baseRenderQueue;
                groundMaterial.renderQueue = baseRenderQueue;

            int layer = LayerMask.NameToLayer("Terrain");
            int transitionLayer = LayerMask.NameToLayer("Transition");

            // Existing render jobs of the selected regions are cleared before new ones are added.
            Clear(flags);

            // Collects the hexes blocked by map objects so foliage is not scattered onto them.
            HashSet<Hex> blockedHexes = new HashSet<Hex>();
            foreach (var mapObject in Game.MapObjects.GetMapObjects())
            {
                foreach (var blockedHex in mapObject.BlockedHexes)
                {
                    blockedHexes.Add(new HexField(blockedHex.X, blockedHex.Y));
                }
            }

            foreach (var regionID in GetRegionIDs(flags))
            {
                int id = regionID;
                // A single mesh source per region gathers all ground types; they share
                // groundMaterial and differ only by atlas offset.
                HexMeshSource hms = new HexMeshSource(_topography);
                foreach (VisualGround visualGround in _visualGrounds.Values)
                {
                    
                    Vector2 offset = new Vector2(0, 0);
                    if(groundAtlasOffsets.ContainsKey(visualGround.MapID))
                    {
                        offset = groundAtlasOffsets[visualGround.MapID];
                    }
                    else
                    {
                        // A missing id falls back to the atlas origin instead of failing.
                        Debug.LogWarning("Could not find offset for ground id " + visualGround.MapID);
                    }
                    foreach (var field in GroundMap.GetFieldsOfType(visualGround.MapID, GetRegionRectangle(id)))
                    {
                        hms.PushHex((HexField)field, GameComponent.HexEdge, TextureWorldUnits, offset);
                    }

                    if (visualGround is FoliageVisualGround)
                    {
                        var scatterMeshSource = new ScatterMeshSource();
                        var foliageVisualGround = visualGround as FoliageVisualGround;
                        // Foliage is queued at render queue 450.
                        foliageVisualGround.FoliageMaterial.renderQueue = 450;
                        scatterMeshSource.MinSize = foliageVisualGround.FoliageMinSize;
                        scatterMeshSource.MaxSize = foliageVisualGround.FoliageMaxSize;
                        scatterMeshSource.NumQuads = foliageVisualGround.FoliageDensity;
                        scatterMeshSource.FoliageTextureOffset = foliageVisualGround.FoliageTextureOffset;
                        scatterMeshSource.FoliageTextureSpriteRowsAndColumns =
                            foliageVisualGround.FoliageTextureSpriteRowsAndColumns;
                        scatterMeshSource.FoliageTextureSpriteCount = foliageVisualGround.FoliageTextureSpriteCount;
                        scatterMeshSource.FoliageMeshOffset = foliageVisualGround.FoliageMeshOffset;
                        foreach (var field in GroundMap.GetFieldsOfType(visualGround.MapID, GetRegionRectangle(id)))
                        {
                            if (!blockedHexes.Contains(new Hex(field.X, field.Y)))
                            {
                                scatterMeshSource.PushHex(field, GameComponent.HexEdge);
                            }
                        }
                        // The foliage job is added before the ground job of the same region.
                        AddRenderJob(new RenderJob(scatterMeshSource, foliageVisualGround.FoliageMaterial, false, layer),
                            id);
                    }
                }
                AddRenderJob(new RenderJob(hms, groundMaterial, false, layer), id);
            }
            // Once jobs for all selected regions are queued, their flags are cleared to None.
            foreach (var regionID in GetRegionIDs(flags))
            {
                int id = regionID;
                SetFlags(id, RegionFlags.None);
            }
        }

        /// <summary>
        /// Pushes water level and grid texture mapping to each ground material; the _GridTex offset
        /// and scale match those set on the water layer, so grid lines line up across water and
        /// ground.
        /// </summary>
        private void SyncWaterMaterials()
        {
            terrainHeights.Clear();
            foreach (VisualGround visualGround in _visualGrounds.Values)
            {
                Material mat = visualGround.Material;
                // Water level is the water layer's y (0 without a layer) plus WaterHeightOffset.
                float waterLevel = GetWaterLevel() + WaterHeightOffset;
                bool isSeaGround = IsSeaGround(mat);
                bool isBeach = IsBeach(mat);
                // Sea-ground shaders get the sea level; sea-ground and beach shaders both get the
                // ground's own height.
                if (isSeaGround) mat.SetFloat("_SeaLevel", waterLevel);
                if (isSeaGround || isBeach) mat.SetFloat("_GroundLevel", visualGround.FieldHeight);

                // link the grid
                visualGround.Material.SetTextureOffset("_GridTex", new Vector2(-0.005f, -0.035f));
                visualGround.Material.SetTextureScale("_GridTex", new Vector2(1.0f / 3.0f, HEX_HEIGHT));
            }
        }

        /// <summary>
        /// Returns the normal at the field centre as computed by the last UpdateHexGrid;
        /// _topography stays null until the first Rebuild.
        /// </summary>
        public Vector3 GetNormalOfField(Hex field)
        {
            var corner = new HexCorner(field, CornerDirection.Center);
            return _topography.SampleNormal(corner);
        }

        public float GetWaterLevel()
        {
            // Without a water layer the water level is 0.
            if (waterLayer == null) return 0;
            return waterLayer.position.y;
        }

        private bool IsBeach(Material mat)
        {
            return mat.shader.name == "BW/Terrain/Beach" || mat.shader.name == "BW/Terrain/BeachSimple";
        }

        private bool IsSeaGround(Material mat)
        {
            return mat.shader.name == "BW/Terrain/SeaGround" || mat.shader.name == "BW/Terrain/SeaGroundSimple";
        }

        /// <summary>
        /// Any shader whose name contains Simple counts, including the simple sea and beach
        /// variants.
        /// </summary>
        private bool IsSimple(Material mat)
        {
            return mat.shader.name.Contains("Simple");
        }

        public Vector3 GetScenePositionOfField(Hex field)
        {
            // MultiplyVector applies this transform's rotation and scale but not its position; y
            // is then replaced by the ground height.
            Vector3 v = this.gameObject.transform.localToWorldMatrix.MultiplyVector(HexGrid.HexToWorldPos(field.X, field.Y, GameComponent.HexEdge));

            int ft = GroundMap[field];
            // Throws KeyNotFoundException when the field's ground type has no VisualGround.
            v.y = GetGroundHeight(ft);

            return v;
        }


        public VisualGround GetVisualGround(int groundId)
        {
            if (!_visualGrounds.ContainsKey(groundId)) throw new KeyNotFoundException("key " + groundId + " not found in _visualGrounds");
            return _visualGrounds[groundId];
        }

        private float GetGroundHeight(int fieldType)
        {
            if (!_visualGrounds.ContainsKey(fieldType)) throw new KeyNotFoundException("key " + fieldType + " not found in _visualGrounds");
            return _visualGrounds[fieldType].FieldHeight;
        }
        
        /// <summary>
        /// Whether the grid is shown; flipped by ShowGrid(true).
        /// </summary>
        private bool _showGrid = false;
        /// <summary>
        /// Current grid values, updated during fades and used as the start of the next fade.
        /// </summary>
        private float _gridOffset = 0;
        private Color _gridColor = new Color();

        /// <summary>
        /// Passing true toggles the grid; passing false keeps the state and restarts a fade toward
        /// its current target. A fade that begins mid-way starts from the current colour, so
        /// reversing never jumps.
        /// </summary>
        public void ShowGrid(bool show)
        {
            if (show)
            {
                _showGrid = !_showGrid;
            }
            _gridStartColor = _gridColor;
            _gridTargetColor = _showGrid ? HEX_GRID_COLOR : Color.black;
            _gridStartOffset = _gridOffset;
            _gridTargetOffset = _showGrid ? 0.0f : 0.0f;
            _gridAnimated = true;
            _gridStartTime = Time.time;
        }

        private float _gridStartOffset;
        private float _gridTargetOffset;
        private Color _gridStartColor;
        private Color _gridTargetColor;
        private float _gridStartTime;
        private bool _gridAnimated;

        /// <summary>
        /// Applies the grid values to the water layer's shared material and to every ground
        /// material.
        /// </summary>
        private void SetGridProperties(float offset, Color color)
        {
            if (waterLayer != null)
            {
                waterLayer.renderer.sharedMaterial.SetFloat("_GridOffset", offset);
                waterLayer.renderer.sharedMaterial.SetColor("_GridColor", color);
            }
            foreach (VisualGround vg in _visualGrounds.Values)
            {
                vg.Material.SetFloat("_GridOffset", offset);
                vg.Material.SetColor("_GridColor", color);
            }

            var objectManager = GameApp.Components.Find<MapObjectManagerComponent>();
            var renderers      = objectManager.GetComponentsInChildren<Renderer>();
            foreach (var r in renderers)
            {
            }
        }

        /// <summary>
        /// Makes an object's material follow the ground it stands on and the grid state. An object
        /// with a ParticleSystem anywhere among its children is left untouched.
        /// </summary>
        public void UpdateObjectMaterial(GameObject obj)
        {
            var objRenderer = obj.GetComponentInChildren<Renderer>();
            var partSys = obj.GetComponentInChildren<ParticleSystem>();
            if (partSys != null) return;

            // Renderer.material gives this renderer its own material instance, so the changes
            // below affect only this object.
            Material objMaterial = objRenderer.material;

            objMaterial.renderQueue = (int)RenderQueue.MAP_OBJECTS;
            // Uses the final grid colour for the current state, not the colour partway through a
            // fade.
            objMaterial.SetColor("_GridColor", _showGrid ? HEX_GRID_COLOR : Color.black);

            if (objMaterial.shader.name == "BW/VeryBasicShader")
            {
                objMaterial.SetFloat("_TexWorldUnits", TextureWorldUnits);

                Vector3 p = obj.transform.position;
                // Finds the hex under the object's world position to look up its ground.
                Hex fieldPos = HexGrid.WorldToHex(p, GameComponent.HexEdge);
                if (GroundMap != null)
                {
                    int ft = GroundMap[fieldPos.X, fieldPos.Y];
                    // Ground types of 0 or below skip the ground copying.
                    if (ft > 0)
                    {
                        Material refMat = _visualGrounds[ft].Material;

                        // Sea and beach materials keep their ground texture in _GroundMap, the
                        // others in _MainTex.
                        if (IsSeaGround(refMat) || IsBeach(refMat)) objMaterial.SetTexture("_GroundMainTex", refMat.GetTexture("_GroundMap"));
                        else objMaterial.SetTexture("_GroundMainTex", refMat.GetTexture("_MainTex"));
                        objMaterial.SetColor("_GroundColor", refMat.GetColor("_Color"));

                        // Bump, spec and shininess are copied only from non-Simple ground
                        // materials.
                        if (!IsSimple(refMat))
                        {
                            objMaterial.SetTexture("_GroundBumpMap", refMat.GetTexture("_BumpMap"));
                            objMaterial.SetTexture("_GroundSpecMap", refMat.GetTexture("_SpecMap"));
                            objMaterial.SetColor("_GroundSpecularColor", refMat.GetColor("_SpecularColor"));
                            objMaterial.SetFloat("_GroundShininess", refMat.GetFloat("_Shininess"));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds a transition strip on each side of the field whose neighbour has a lower ground id
        /// or which lies on the map edge; neighbours with an equal or higher id are skipped.
        /// </summary>
        private void PushTransitions(TransitionMeshSource meshSrc, VisualGround ground, HexField field)
        {
            HexField neighbour;
            for (int i = 0; i < 6; i++)
            {
                SegmentDirection dir = (SegmentDirection)i;


                if (GroundMap.GetNeighbour(field, dir, out neighbour))
                {
                    if (neighbour.Type >= ground.MapID)
                        continue;
                }

                meshSrc.Height = ground.FieldHeight;
                // The sides next to dir count as alien when a neighbour exists there with a
                // different ground id; a map edge counts as not alien.
                bool isCCWAlien = GroundMap.GetNeighbour(field, HexField.NextCCW(dir), out neighbour) && (neighbour.Type != ground.MapID);
                bool isCWAlien = GroundMap.GetNeighbour(field, HexField.NextCW(dir), out neighbour) && (neighbour.Type != ground.MapID);
                meshSrc.PushTransition(field, dir, GameComponent.HexEdge, Overlap, TextureWorldUnits, isCCWAlien, isCWAlien);
            }
        }

        public float GetFieldHeight(Hex field)
        {
            int ft = GroundMap.GetData(field);
            return GetGroundHeight(ft);
        }

        /// <summary>
        /// Returns a bit mask with bit i set when the neighbour in direction i is lower than
        /// threshold; neighbours off the map leave their bit clear. Example: if only directions 0
        /// and 3 are lower, the result is 1 + 8 = 9.
        /// </summary>
        public int GetHeightFlags(Hex field, float threshold)
        {
            int flags = 0;
            for (int i = 0; i < 6; i++)
            {
                SegmentDirection dir = (SegmentDirection)i;
                HexField neighbour;
                if (GroundMap.GetNeighbour(field, dir, out neighbour))
                {
                    //in bounds
                    VisualGround neighbourVisual = _visualGrounds[neighbour.Type];

                    if (neighbourVisual.FieldHeight < threshold) flags |= 1 << i;
                }
            }
            return flags;
        }

        /// <summary>
        /// Fills the topography: each hex corner takes the highest of the field and the two
        /// neighbours meeting there, and the centre blends the field height with the corner
        /// average.
        /// </summary>
        private void UpdateHexGrid()
        {
            _topography.Clear();
            float factor = Mathf.Clamp(terrainHeightMidFactor, 0, 1.0f);

            float corner_height_center, current_height;

            // iterate over all terrain types
            foreach (VisualGround ground in _visualGrounds.Values)
            {
                // iterate over all tiles of current terrain
                foreach (var field in GroundMap.GetFieldsOfType(ground.MapID))
                {
                    // save the height of the centers of the corners to create
                    // the center's average height at the end of this iteration
                    corner_height_center = 0;
                    current_height = ground.FieldHeight;

                    // iterate over the corners
                    for (int i = 0; i < 6; i++)
                    {
                        CornerDirection dir = (CornerDirection)i;

                        // get left and right neighbors
                        HexField neighbourField_ccw, neighbourField_cw;
                        GroundMap.GetNeighbour(field, HexCorner.SegDirCCW(dir), out neighbourField_ccw);
                        GroundMap.GetNeighbour(field, HexCorner.SegDirCW(dir), out neighbourField_cw);

                        // Throws KeyNotFoundException if a neighbour's type has no VisualGround.
                        float ccw_height = GetGroundHeight(neighbourField_ccw.Type);
                        float cw_height = GetGroundHeight(neighbourField_cw.Type);
                        // Example: own height 1 with neighbours at 3 and 2 gives a corner height
                        // of 3.
                        float corner_height = Math.Max(current_height, Math.Max(ccw_height, cw_height));

                        float narrowHeight = 0;
                        // When both neighbours are higher, the corner is raised further: in the
                        // example, (3 - 1) * 0.2 = 0.4 with the default NarrowCornerElevation.
                        if (cw_height > current_height && ccw_height > current_height)
                            narrowHeight = (corner_height - current_height) * NarrowCornerElevation;

                        _topography.SetHeight(new HexCorner(field, dir), corner_height, narrowHeight);

                        corner_height_center += corner_height;
                    }

                    // factor * current_height + (1-factor) * the average corner height
                    float center_height = factor * current_height + (1.0f - factor) * (corner_height_center / 6);
                    // E.g. factor 0.5, own height 1 and corner average 2 give a centre of 1.5;
                    // factor 1 keeps the centre at the field's own height.
                    _topography.SetHeight(new HexCorner(field, CornerDirection.Center), center_height, 0);
                }
            }

            // Normals are computed once, after every corner and centre height is set.
            _topography.CalculateNormals();

        }

        public EventHandler<EventArgs> OnVisibilityChanged { get; set; }

        public GameObject hexfieldPrefab;
    }
}
