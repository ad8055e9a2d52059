/*
 * Turns the map's highlight sets into render jobs. It subscribes to the sets being added and
 * removed. For each set it builds an animated hex overlay and an outline, and it builds one shared
 * icon mesh for all sets from a packed atlas of unit icons. Each Render advances and draws these
 * jobs. Removed sets fade out and are then disposed over later frames by a coroutine. The UV table
 * and the unit lookup built at initialization are used by every later build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Unity.Extensions;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Unity.ScriptableObjects;
using GalsaNia.BW.Game.Unity.Terrain;
using GalsaNia.BW.Game.Unity;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    [AddComponentMenu("GalsaNia/Battleworlds/Rendering/Hightlight")]
    public class HighlightRenderComponent : RenderComponent
    {
        /// <summary>
        /// Packed atlas of unit icon textures, filled by CreateTacticalTextureAtlas. CreateIcons
        /// reads each icon's region, ratio and size from it.
        /// </summary>
        private TextureAtlas _atlas;
        public Material OverlayMaterial;
        public Material OutlineMaterial;
        public Material IconMaterial { get; set; }

        /// <summary>
        /// Icon jobs replaced by the previous CreateIcons call. They are disposed on the following
        /// call, so their disposal lags one rebuild behind.
        /// </summary>
        private IEnumerable<IDisposable> _unusedIconRenderJobs = null;

        public override bool InitializeComponent()
        {
            if (!base.InitializeComponent()) return false;
            Game.Map.Highlights.OnSetAdded += Highlights_OnSetAdded;
            Game.Map.Highlights.OnSetRemoved += Highlights_OnSetRemoved;
            IconMaterial = new Material(Shader.Find("BW/VeryBasicShader"));
            CreateUvTable();
            CreateTacticalTextureAtlas();
            return true;
        }

        /// <summary>
        /// Registers every unit from the Units resource in the name lookup and adds its base and
        /// icon textures to the atlas, then packs it. CreateIcons resolves icons through this
        /// lookup.
        /// </summary>
        private void CreateTacticalTextureAtlas()
        {
            _atlas = new TextureAtlas();
            foreach (var unit in ResourceCache.Get<VisualUnit>("Units"))
            {
                _visualUnitLookup[unit.unitname] = unit;
                if (unit.IconBase)
                    _atlas.Add(unit.IconBase as Texture2D);
                if (unit.Icon)
                    _atlas.Add(unit.Icon as Texture2D);
            }
            _atlas.Pack();
        }
        

        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();
            Game.Map.Highlights.OnSetAdded -= Highlights_OnSetAdded;
            Game.Map.Highlights.OnSetRemoved -= Highlights_OnSetRemoved;
        }

        private readonly List<RenderJob> _iconRenderJobs = new List<RenderJob>();
        private readonly List<HighlightSet> _highlightSets = new List<HighlightSet>();
        private readonly Dictionary<string, VisualUnit> _visualUnitLookup = new Dictionary<string, VisualUnit>();

        public List<OutlineProperties> OutlineProps = new List<OutlineProperties>();
        public List<HighlightProperties> HighlightProps = new List<HighlightProperties>();
        Dictionary<HighlightType, Vector2> UvPositions = new Dictionary<HighlightType, Vector2>();
        public float UvEdge = .11f;

        /// <summary>
        /// Stores an atlas pixel position for each highlight type, then converts each one to a
        /// normalized UV on a 256-pixel texture with a fixed offset, flipping v. For example,
        /// CURSOR (0, 20) becomes (30/256, 1 − 47/256) ≈ (0.117, 0.816). CreateHighlight indexes
        /// this table, so each entry type it meets needs a row here.
        /// </summary>
        private void CreateUvTable()
        {
            UvPositions[HighlightType.CURSOR] = new Vector2(0f, 20);
            UvPositions[HighlightType.GRID] = new Vector2(0f, 74);
            UvPositions[HighlightType.ACCESSABLE] = new Vector2(0f, 74);
            UvPositions[HighlightType.JAMMED] = new Vector2(61, 20);
            UvPositions[HighlightType.DANGEROUS] = new Vector2(61, 74);
            UvPositions[HighlightType.SELECTED_UNIT] = new Vector2(183, 182);
            UvPositions[HighlightType.ACCESSABLE_MOUSE_OVER] = new Vector2(0, 20);
            UvPositions[HighlightType.ATTACKABLE_MOUSE_OVER] = new Vector2(122, 182);
            UvPositions[HighlightType.MOVEDIRECTION] = new Vector2(0, 128);
            UvPositions[HighlightType.ATTACK_RANGE] = new Vector2(61, 20);
            UvPositions[HighlightType.NEUTRAL] = new Vector2(61, 20);
            UvPositions[HighlightType.ATTACK_RANGE_INSTANT] = new Vector2(61, 20);
            UvPositions[HighlightType.MAPOBJECT] = new Vector2(61, 128);


            // The keys are copied first so the loop does not enumerate the same dictionary it
            // writes to.
            foreach (HighlightType key in UvPositions.Keys.ToList())
            {
                Vector2 orig = UvPositions[key];

                UvPositions[key] = new Vector2((orig.x + 30) / 256, 1f - (orig.y + 27) / 256);
            }


        }

        void Highlights_OnSetAdded(HighlightSet set)
        {
            _highlightSets.Add(set);
            CreateOverlay(set);
        }

        /// <summary>
        /// Rebuilds one combined icon mesh for all tracked sets. Each entry with an IconName gets a
        /// quad textured with its unit's atlas region. That name must be a key in the unit lookup,
        /// because the lookup is read with the indexer. Worked scale: an atlas ratio of 0.866 and a
        /// width of 140 give (1, 1) × 140/70 = (2, 2).
        /// </summary>
        private void CreateIcons()
        {
            if (_unusedIconRenderJobs != null)
                StartCoroutine(StartDisposeJobs(_unusedIconRenderJobs));

            // The current jobs are set aside rather than disposed now. The new list replaces them
            // within the same call.
            _unusedIconRenderJobs = _iconRenderJobs.ToArray();

            var meshSource = new TacticalMeshSource();

            _iconRenderJobs.Clear();
            foreach (HighlightSet set in _highlightSets)
            {
                foreach(var element in set.Entries)
                {
                    if (element.IconName == null)
                        continue;

                    var iconIndex = _atlas.Find(_visualUnitLookup[element.IconName].Icon as Texture2D);
                    var iconUV = _atlas.GetRegion(iconIndex);
                    var iconScale = new Vector2(1,_atlas.GetRatio(iconIndex) / (Mathf.Sqrt(3) / 2));
                    iconScale *= _atlas.GetSize(iconIndex).x / IconBaseSize;

                    meshSource.PushQuad(
                        element.Field, set.color.ToUnityColor(), HexEdge,
                        iconUV,iconScale);
                }

            }
            // Each rebuild clones the icon material with 66% alpha and the atlas texture. Queue
            // 2501 draws icons before outlines at 2701, because Unity draws lower queues first.
            Material clone = new Material(IconMaterial);
            clone.color = new Color(1,1,1,0.66f);
            clone.mainTexture = _atlas.AtlasTexture;
            clone.renderQueue = 2501;
            _iconRenderJobs.Add(new RenderJob(meshSource, clone, true));



        }

        void CreateOverlay(HighlightSet set)
        {
            // Settings are matched by the set's type. A type with no highlight or outline settings
            // gets no mesh of that kind, but the icons are rebuilt either way.
            HighlightProperties prop = HighlightProps.Find(p => p.Type == set.Type);
            if (prop != null)
                CreateHighlight(set, prop);
            OutlineProperties outline = OutlineProps.Find(p => p.Type== set.Type);
            if (outline != null)
                CreateOutline(set, outline);
            CreateIcons();
        }

        private void Highlights_OnSetRemoved(HighlightSet set, HighlightSet.Behavior style)
        {
            RemoveOverlay(set, style);
        }

        void RemoveOverlay(HighlightSet set, HighlightSet.Behavior style)
        {
            _highlightSets.Remove(set);
            CreateIcons();
            // Owned jobs are not removed here. They start fading and stay in _dynamicJobs until
            // Render finds them extinct.
            foreach (DynamicRenderJob job in _dynamicJobs.Where(job => job.Owner == set))
            {
                job.FadeOut(style);
            }
        }

        private void CreateOutline(HighlightSet set, OutlineProperties outline)
        {
            // The outline keeps the set's RGB but is forced opaque. Its job has no tween time, so
            // its fade-in lasts only the smoothness, after the outline's own delay.
            var meshes = new OutlineHexMeshSource();

            Material material = new Material(OutlineMaterial);
            material.renderQueue = 2701;

            var color = set.color.ToUnityColor();
            color.a = 1f;

            meshes.PushOutline(set.Origin, set.Fields,
                color, HexEdge);
            _dynamicJobs.Add(new DynamicRenderJob(set, meshes, material, true, 0, outline.Smoothness, outline.Delay));
        }

        private void CreateHighlight(HighlightSet set, HighlightProperties props)
        {

            // Each entry gets a hex whose start delay grows with its distance from the set's
            // origin. Entries whose delay exceeds MaxDelay are left out, and the largest delay
            // kept becomes the tween length.
            HighlightHexMeshSource meshes = new HighlightHexMeshSource();

            var material = new Material(OverlayMaterial);
            material.color = new Color((float)set.color.Red, (float)set.color.Green, (float)set.color.Blue, (float)set.color.Alpha);
            material.renderQueue = (int)RenderQueue.HEXGRID_OVERLAY;


            float tweenDuration = 0;
            var origin = set.Origin;
            foreach (HighlightSet.Entry entry in set.Entries)
            {
                var uvPos = UvPositions[entry.Type];

                var delay = props.CalcDelay(origin, entry.Field);
                if (delay <= props.MaxDelay)
                {
                    tweenDuration = Mathf.Max(delay, tweenDuration);
                    meshes.PushHex(entry.Field, uvPos, (int)entry.Dir, HexEdge, UvEdge, delay);
                }
            }
            _dynamicJobs.Add(new DynamicRenderJob(set, meshes, material, true, tweenDuration, props.Smoothness));
        }

        private readonly List<DynamicRenderJob> _dynamicJobs = new List<DynamicRenderJob>();

        [Serializable]
        public class HighlightProperties
        {
            public float Speed;
            public float MaxDelay;
            public float Smoothness;
            public HighlightType Type;

            /// <summary>
            /// The delay is 0.1 s plus distance divided by Speed, so distance 3 at Speed 10 gives
            /// 0.4. A Speed of zero or less makes every delay 0.
            /// </summary>
            public float CalcDelay(Hex origin,Hex field)
            {
                if (Speed > 0)
                    return (0.1f) + (field.Distance(origin) / Speed);
                
                return 0f;
            }

        }

        [Serializable]
        public class OutlineProperties
        {
            public float Smoothness;
            public float Delay;
            public Color Color;
            public HighlightType Type;
        }

        /// <summary>
        /// Animates one mesh set over time and disposes its meshes, and its material when asked to.
        /// While fading in, _outTime rises to _maxTime; with a tween of 1.2 and a smoothness of 0.3
        /// that is 1.5. FadeOut then keeps the reached value as the new _maxTime. Shrink lowers
        /// _outTime to 0. Instant first clamps _outTime to the smoothness and then lowers it.
        /// Vanish raises _inTime up to _outTime. Each of these ends with IsExtinct returning true.
        /// </summary>
        private class DynamicRenderJob : IDisposable
        {
            public HighlightSet Owner;
            private IMeshSource _meshesSource;
            [NonSerialized]
            private bool _disposed;

            private Material Material;
            private readonly bool _disposeMaterial;
            public float _maxTime = 0;

            private HighlightSet.Behavior _style = HighlightSet.Behavior.Instant;
            private float _inTime = 0;
            private float _outTime = 0;
            private float _smoothness = 0;
            private float _delay = 0;
            private bool _fadeOut = false;


            public DynamicRenderJob(HighlightSet owner, IMeshSource meshSource, Material material, bool disposeMaterial, float tweenDuration, float smoothness, float delay = 0)
            {
                _delay = delay;
                _smoothness = smoothness;
                _maxTime = tweenDuration + smoothness;
                _inTime = 0;
                _outTime = 0;

                _style = HighlightSet.Behavior.Instant;

                _meshesSource = meshSource;
                Material = material;
                _disposeMaterial = disposeMaterial;
                Owner = owner;
            }

            public void FadeOut(HighlightSet.Behavior style)
            {
                _fadeOut = true;
                _maxTime = _outTime;
                _inTime = 0;
                _style = style;
            }

            /// <summary>
            /// A job faded out before its delay ran out still has _outTime at 0, so it counts as
            /// extinct at once.
            /// </summary>
            public bool IsExtinct()
            {
                return _fadeOut && _inTime >= _outTime;
            }

            public void Progress()
            {
                if (!_fadeOut)
                {
                    //Input
                    if (_delay > 0)
                        _delay -= Time.deltaTime;

                    else _outTime = Mathf.Clamp(_outTime + Time.deltaTime, 0, _maxTime);
                    return;
                }

                //Output
                if (_style == HighlightSet.Behavior.Instant)
                    _outTime = Mathf.Clamp(_outTime - Time.deltaTime, 0, _smoothness);
                else if (_style == HighlightSet.Behavior.Shrink)
                    _outTime = Mathf.Clamp(_outTime - Time.deltaTime, 0, _maxTime);
                else if (_style == HighlightSet.Behavior.Vanish)
                    _inTime = Mathf.Clamp(_inTime + Time.deltaTime, 0, _maxTime);

            }

            public void Render(Matrix4x4 mtx)
            {
                // Nothing is drawn while the start delay is still counting down. After that, the
                // shader gets in-time, out-time and smoothness as one vector on every call.
                if (_delay > 0)
                    return;
                
                Material.SetVector("_DisplayTime", new Vector3(_inTime, _outTime, _smoothness));
                foreach (Mesh mesh in _meshesSource)
                {
                    Graphics.DrawMesh(mesh, mtx,Material, 0);
                }

            }
            public void Dispose()
            {
                Dispose(true);
                GC.SuppressFinalize(this);
            }
            /// <summary>
            /// Only an explicit call releases the meshes and the material. The finalizer path only
            /// sets the flag.
            /// </summary>
            protected virtual void Dispose(bool explicitCall)
            {
                if (_disposed)
                    return;
                if (explicitCall)
                {
                    _meshesSource.Dispose();
                    if (Material != null && _disposeMaterial)
                        Destroy(Material);
                }
                _disposed = true;
            }
            ~DynamicRenderJob()
            {
                Dispose(false);
            }
        }

        protected override void Render()
        {
            base.Render();

            // Expired jobs leave the list this frame, but the coroutine disposes them one per
            // later frame. The remaining jobs advance and then draw at the component's position
            // and rotation, and the icon jobs draw last.
            DynamicRenderJob[] expired = _dynamicJobs.Where(entry => entry.IsExtinct()).ToArray();

            StartCoroutine(StartDisposeJobs(expired));
            foreach (DynamicRenderJob job in expired)
            {
                _dynamicJobs.Remove(job);
            }
            
            Matrix4x4 mtx = new Matrix4x4();
            //Frame
            foreach (DynamicRenderJob job in _dynamicJobs)
            {
                mtx.SetTRS(gameObject.transform.position + new Vector3(0, 0, 0), gameObject.transform.rotation, Vector3.one);
                job.Progress();
                job.Render(mtx);
                
            }
            mtx.SetTRS(gameObject.transform.position + new Vector3(0, 0, 0), gameObject.transform.rotation, Vector3.one);
            foreach (RenderJob iconJob in _iconRenderJobs)
                iconJob.Render(mtx,true);

        }

        public float IconBaseSize = 70;

        //Rebuilds
        protected override void Rebuild()
        {
            // StartCoroutine runs the body up to its first yield at once, so the ToArray snapshot
            // of this lazy cast is taken before Clear empties the list.
            IEnumerable<IDisposable> toDispose = _dynamicJobs.Cast<IDisposable>();
            StartCoroutine(StartDisposeJobs(toDispose));
            _dynamicJobs.Clear();
            // Overlays are rebuilt from every set the map currently holds, and the icon mesh is
            // rebuilt once for each set.
            foreach (HighlightSet set in Game.Map.Highlights)
            {
                CreateOverlay(set);
            }
        }

        /// <summary>
        /// Waits one frame before each Dispose, so disposal is spread out one job per frame and
        /// never happens in the frame the jobs were handed over.
        /// </summary>
        private static IEnumerator StartDisposeJobs(IEnumerable<IDisposable> toDispose)
        {
            IDisposable[] jobs = toDispose.ToArray();
            foreach (IDisposable job in jobs)
            {
                yield return 0;
                job.Dispose();
            }
        }
    }
}
