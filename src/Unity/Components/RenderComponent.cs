/*
 * Keeps render jobs in a spatial registry of map regions, fills them through the subclass's
 * Rebuild and draws those in the visible area on every update. InitializeComponent finds the game
 * view, creates the registry and subscribes to map loading. A loaded map sets ForceRebuild, so the
 * next UpdateComponent recreates the registry and calls Rebuild before rendering. The protected
 * helpers let subclasses add, clear and flag jobs per region, and each clearing helper disposes
 * the jobs before removing them.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Unity.Rendering;
using UnityEngine;
using GalsaNia.BW.Game.Unity.Game;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Base class for game components, which render regular O(n) meshes or similar geometries.
    /// </summary>
    public abstract class RenderComponent : GameComponent
    {
        /// <summary>
        /// None is declared equal to Any, so both are 0 and ask the registry for the same thing.
        /// </summary>
        protected enum RegionFlags { Any, Dirty, None = Any }
        /// <summary>
        /// Edge length of a region in map cells; zero or below gives a single region (see
        /// PrepareJobRegistry).
        /// </summary>
        public int RegionSize = -1;
        public bool ForceRebuild = false;

        protected GameViewComponent _view = null;
        private SpatialRegistry<RenderJob> _renderJobs;

        protected abstract void Rebuild();

        protected int NumRegions {
            get {
                return _renderJobs.GetNumRegions();
            }
        }

        /// <summary>
        /// Fails if the base fails or no GameViewComponent is registered; only on success is the
        /// registry sized and OnMapLoaded subscribed.
        /// </summary>
        public override bool InitializeComponent()
        {
            if (!base.InitializeComponent()) return false;

            // find the game view
            _view = GameApp.Components.Find<GameViewComponent>();
            if (!_view) return false;

            PrepareJobRegistry(RegionSize);

            Game.Map.OnMapLoaded += OnMapLoaded;

            return true;
        }

        public override void DeinitializeComponent()
        {
            foreach (var job in _renderJobs.AllEntries) job.Dispose();
            _renderJobs.Clear();

            base.DeinitializeComponent();

            Game.Map.OnMapLoaded -= OnMapLoaded;
        }

        public override void UpdateComponent(float dt)
        {
            base.UpdateComponent(dt);
            if (ForceRebuild) {
                ForceRebuild = false;
                // The registry is recreated before Rebuild so the subclass adds its jobs into
                // regions sized for the current map.
                PrepareJobRegistry(RegionSize);
                Rebuild();
            }

            Render();
        }

        protected virtual void OnMapLoaded(object sender, EventArgs e)
        {
            ForceRebuild = true;
        }

        private void PrepareJobRegistry(int regionSize)
        {
            int rz = 1;
            int rw = 1;
            // Without a positive size the grid stays 1x1 and the region size becomes int.MaxValue.
            if (regionSize > 0) {
                // Example: a 50x30 map with RegionSize 16 gives rz = ceil(50/16) = 4 and rw =
                // ceil(30/16) = 2, so 8 regions.
                rz = Mathf.CeilToInt((float)Game.Map.Width / (float)regionSize);
                rw = Mathf.CeilToInt((float)Game.Map.Height / (float)regionSize);
            } else regionSize = int.MaxValue;

            // The registry is null on the first call from InitializeComponent; later calls dispose
            // the old jobs before replacing it.
            if (_renderJobs != null) {
                foreach (var job in _renderJobs.AllEntries) job.Dispose();
            }

            _renderJobs = new SpatialRegistry<RenderJob>(rz, rw, regionSize);
        }

        /// <summary>
        /// Draws only the entries GetEntries returns for the view's visible rectangle, each with a
        /// transform from this object's position and rotation at unit scale.
        /// </summary>
        protected virtual void Render()
        {
            if (_renderJobs == null) return;

            // determine area to quad against
            Pixelpracht.Geometry2D.Rectangle2D range = _view.GetVisibleArea();
            Matrix4x4 xform = new Matrix4x4();
            xform.SetTRS(gameObject.transform.position, gameObject.transform.rotation, Vector3.one);

            // render each entry to this position
            foreach (var entry in _renderJobs.GetEntries(range, 0)) {
                entry.Render(xform, true);
            }
        }

        protected void ClearRenderJobs()
        {
            foreach (var job in _renderJobs.AllEntries) job.Dispose();
            _renderJobs.Clear();
        }

        protected int GetRegionID(int x, int y)
        {
            return _renderJobs.GetRegionID(x, y);
        }

        protected void AddRenderJob(RenderJob job, int regionID)
        {
            _renderJobs[regionID].Add(job);
        }

        protected void ClearData()
        {
            foreach (var job in _renderJobs.AllEntries) job.Dispose();
            _renderJobs.ClearData();
        }

        protected void Clear(RegionFlags flags)
        {
            foreach (var id in _renderJobs.GetRegionIDs((int)flags)) {
                foreach (var job in _renderJobs[id]) job.Dispose();
                _renderJobs[id].Clear();
            }
        }

        protected void ClearRegion(int regionID)
        {
            foreach (var job in _renderJobs[regionID]) job.Dispose();
            _renderJobs[regionID].Clear();
        }

        protected IEnumerable<int> GetRegionIDs(RegionFlags flags)
        {
            return _renderJobs.GetRegionIDs((int)flags);
        }

        protected Pixelpracht.Geometry2D.Rectangle2D GetRegionRectangle(int regionID)
        {
            return _renderJobs[regionID].Rect;
        }

        protected void SetFlags(int regionID, int flags)
        {
            _renderJobs.SetFlags(regionID, flags);
        }

        protected void SetFlags(int regionID, RegionFlags flags)
        {
            SetFlags(regionID, (int)flags);
        }
    }
}
