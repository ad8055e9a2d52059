/*
 * Draws fog of war as fading hex meshes: cells discovered but not visible now use
 * InvisibleMaterial, undiscovered cells use UndiscoveredMaterial, and one boundary mesh is drawn
 * as well. A visibility event reporting that everything changed sets ForceRebuild, so the base
 * update rebuilds every region. Otherwise the regions around each changed node are collected and
 * rebuilt on the next update, before rendering. The materials are copied at initialization, so the
 * render queue values are set on this component's own instances.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Unity.Terrain;
using GalsaNia.BW.Game.Core.Layers;
using UnityEngine;


namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Renders a fog of war.
    /// </summary>
    [AddComponentMenu("GalsaNia/Battleworlds/Rendering/Visibility")]
    public class VisibilityRenderComponent : RenderComponent
    {
        private float Overlap = 0.5f;
        public bool CreateInvisible = true;
        public bool CreateUndiscovered = true;
        public bool CreateBoundary = true;
        public Material InvisibleMaterial;
        public Material UndiscoveredMaterial;

        private HexFieldMap GroundMap {
            get { return Game.Map.Grounds; }
        }

        private Material BoundaryMaterial;
        private bool changedAllRegions = true;
        /// <summary>
        /// Region IDs waiting for a rebuild; filled by OnVisiblityChanged and emptied by both
        /// Rebuild and RebuildChanged.
        /// </summary>
        private HashSet<int> changedRegions = new HashSet<int>();
        private RenderJob boundaryRenderJob = null;

        /// <summary>
        /// BoundaryMaterial is copied from the already copied UndiscoveredMaterial, so it starts
        /// with the same settings and the same queue 3501.
        /// </summary>
        public override bool InitializeComponent()
        {
            if (!base.InitializeComponent())
                return false;

            Game.Map.Visibility.CurrentVisiblityChanged += OnVisiblityChanged;

            InvisibleMaterial = new Material(InvisibleMaterial);
            InvisibleMaterial.renderQueue = (int)RenderQueue.FOG_OF_WAR;

            UndiscoveredMaterial = new Material(UndiscoveredMaterial);
            UndiscoveredMaterial.renderQueue = 3501;

            BoundaryMaterial = new Material(UndiscoveredMaterial);
            BoundaryMaterial.renderQueue = 3501;

            return true;
        }

        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();
            Game.Map.Visibility.CurrentVisiblityChanged -= OnVisiblityChanged;
        }

        private void OnVisiblityChanged(object sender, VisibilityChangedEventArgs e)
        {
            if (e.allChanged) {
                ForceRebuild = true;
                return;
            }
            // Each changed node marks its own region and those of its four diagonal neighbours
            // (x±1, y±1), so a node near a region edge also refreshes the adjacent region.
            foreach (var vn in e.changedNodes) {
                changedRegions.Add(GetRegionID(vn.X, vn.Y));
                changedRegions.Add(GetRegionID(vn.X - 1, vn.Y - 1));
                changedRegions.Add(GetRegionID(vn.X + 1, vn.Y - 1));
                changedRegions.Add(GetRegionID(vn.X - 1, vn.Y + 1));
                changedRegions.Add(GetRegionID(vn.X + 1, vn.Y + 1));
            }
            // IDs outside 0 to NumRegions - 1 are dropped before they can reach ClearRegion or
            // AddRenderJob.
            changedRegions.RemoveWhere(id => id < 0 || id >= NumRegions);
            rebuildChanged = true;
        }

        bool rebuildChanged = false;

        /// <summary>
        /// Only when ForceRebuild is set does the base run: it recreates the registry, calls
        /// Rebuild and renders. A pending partial rebuild is then dropped, as Rebuild covers every
        /// region.
        /// </summary>
        public override void UpdateComponent(float dt)
        {
            if (ForceRebuild) {
                base.UpdateComponent(dt);
                rebuildChanged = false;
            } else {
                // Pending regions are rebuilt once per update, however many visibility events
                // arrived before it.
                if (rebuildChanged) {
                    rebuildChanged = false;
                    RebuildChanged();
                }
                Render();
            }
        }

        protected override void Rebuild()
        {
            var regions = GetRegionIDs(RegionFlags.Any);

            if (CreateInvisible)
                CreateInvisibleMeshes(regions);

            if (CreateBoundary)
                CreateBoundaryMesh();

            if (CreateUndiscovered)
                CreateUndiscoveredMeshes(regions);

            changedRegions.Clear();
        }

        private void RebuildChanged()
        {
            // Old jobs in each changed region are disposed and removed first, so the create calls
            // below add fresh jobs instead of duplicates.
            foreach (var ri in changedRegions) {
                ClearRegion(ri);
            }

            if (CreateInvisible)
                CreateInvisibleMeshes(changedRegions);

            if (CreateBoundary)
                CreateBoundaryMesh();

            if (CreateUndiscovered)
                CreateUndiscoveredMeshes(changedRegions);

            changedRegions.Clear();
        }

        private void CreateInvisibleMeshes(IEnumerable<int> regions)
        {
            var vis = Game.Map.Visibility.CurrentLayer;
            if (vis == null) return;
            foreach (int ri in regions) {

                // Picks the cells inside the region rectangle that were discovered but are not
                // visible now.
                var nodes = vis.SelectIn(GetRegionRectangle(ri), p => p.Discovered && !p.Visible);

                // Create mesh
                var source = new FadingHexMeshSource(nodes, GameComponent.HexEdge, vis, Overlap, true);
                AddRenderJob(new RenderJob(source, InvisibleMaterial, false, 0), ri);
            }
        }

        private void CreateUndiscoveredMeshes(IEnumerable<int> regions)
        {
            var vis = Game.Map.Visibility.CurrentLayer;
            if (vis == null) return;
            foreach (int ri in regions) {

                var nodes = vis.SelectIn(GetRegionRectangle(ri), p => !p.Discovered);

                // Create mesh
                var source = new FadingHexMeshSource(nodes, GameComponent.HexEdge, vis, Overlap, false);
                AddRenderJob(new RenderJob(source, UndiscoveredMaterial, false, 0), ri);
            }
        }

        /// <summary>
        /// Builds one mesh from hex (0, 0) to (Width - 1, Height - 1). It is kept in
        /// boundaryRenderJob, not in the registry, so region clears never touch it; Render draws it
        /// after the region jobs.
        /// </summary>
        private void CreateBoundaryMesh()
        {
            // Create mesh
            var a = new Hex(0, 0);
            var b = new Hex(Game.Map.Width - 1, Game.Map.Height - 1);
            var source = new FadingHexMeshSource(a, b, 50);
            boundaryRenderJob = new RenderJob(source, BoundaryMaterial, false, 0);
        }

        protected override void Render()
        {
            base.Render();
            if (boundaryRenderJob != null) {
                Matrix4x4 xform = new Matrix4x4();
                xform.SetTRS(gameObject.transform.position, gameObject.transform.rotation, Vector3.one);
                boundaryRenderJob.Render(xform, true);
            }
        }
    }
}
