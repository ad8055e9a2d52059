/*
 * Builds one mesh of coloured hexes from the map's ground layer and draws it each update at the
 * component's transform. Map loads and ground area changes only set a dirty flag, and the next
 * UpdateComponent rebuilds the render job before drawing, so any number of changes cost one
 * rebuild. SetAlpha writes the clamped alpha into the material colour, and that alpha decides
 * whether anything is drawn.
 */
using System;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Unity.Extensions;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Unity.Terrain;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// The tactical map: every field as a flat hex in its ground's minimap colour, faded in over
    /// the terrain as the camera zooms out. Active while its alpha is above 0, opaque at 1.
    /// </summary>
    public class TacticalRenderComponent : GameComponent
    {
        public Material Material;

        private float _alpha = 0;
        private bool _dirty = true;
        private RenderJob _job;

        public bool IsActive
        {
            get { return _alpha > 0; }
        }

        public bool IsOpaque
        {
            get { return _alpha >= 1; }
        }

        /// <summary>
        /// Copies the assigned material before calling SetAlpha, so alpha changes land on this
        /// component's own material and not on the assigned one. It then subscribes to map changes
        /// and marks the mesh for a rebuild.
        /// </summary>
        public override bool InitializeComponent()
        {
            if (!base.InitializeComponent()) return false;
            Material = new Material(Material);
            SetAlpha(_alpha);
            Game.Map.OnMapLoaded += OnMapChanged;
            Game.Map.Grounds.OnAreaChanged += OnMapChanged;
            _dirty = true;
            return true;
        }

        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();
            Game.Map.OnMapLoaded -= OnMapChanged;
            Game.Map.Grounds.OnAreaChanged -= OnMapChanged;
            if (_job != null) _job.Dispose();
            _job = null;
        }

        private void OnMapChanged(object sender, EventArgs e)
        {
            _dirty = true;
        }

        public void SetAlpha(float tacticalAlpha)
        {
            // For example, -0.3 becomes 0 and turns the map off, and 1.4 becomes 1 and makes it
            // opaque.
            _alpha = Mathf.Clamp01(tacticalAlpha);
            Color color = Material.color;
            color.a = _alpha;
            Material.color = color;
        }

        public override void UpdateComponent(float deltaTime)
        {
            base.UpdateComponent(deltaTime);
            // The rebuild runs even while the map is inactive, so _job already exists once the
            // alpha rises above 0.
            if (_dirty)
            {
                _dirty = false;
                Rebuild();
            }
            if (!IsActive) return;

            Matrix4x4 xform = new Matrix4x4();
            xform.SetTRS(transform.position, transform.rotation, Vector3.one);
            _job.Render(xform, false);
        }

        private void Rebuild()
        {
            if (_job != null) _job.Dispose();
            var source = new ColorHexMeshSource() { Name = "Tactical Map" };
            var grounds = Game.Map.Grounds;
            foreach (Hex field in grounds.Keys)
            {
                var color = new Pixelpracht.Drawing.Color(grounds.GetGroundDefinitionOfField(field).MinimapColor).ToUnityColor();
                source.PushHex(field, color, HexEdge, 1f);
            }
            _job = new RenderJob(source, Material, false, LayerMask.NameToLayer("Terrain"));
        }
    }
}
