/*
 * Builds and draws street and track meshes from the map's street layer, with one render job for
 * each street id that has hexes. Subscriptions are added in InitializeComponent and removed in
 * DeinitializeComponent. Street or visibility changes only set ForceRebuild, and Rebuild does the
 * work. Drawing is skipped while the tactical render is missing or opaque.
 */
using GalsaNia.BW.Game.Unity.Rendering;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    using GalsaNia.BW.Game.Core;
    using GalsaNia.BW.Game.Core.Layers;
    using GalsaNia.BW.Game.Unity.Terrain;
    using UnityEngine;

    [AddComponentMenu("GalsaNia/Battleworlds/Rendering/Street")]
    public class StreetRenderComponent : RenderComponent
    {
        public float UvEdge = 0.125f;
        public float BorderHeight = 0.25f;
        public float TextureWorldUnits = 12f;

        private StreetTileset _streetTiles = new StreetTileset();

        public Material[] Materials;
        public Material[] TrackMaterials;

        public TacticalRenderComponent TacticalRender;
        /// <summary>
        /// Streets are shown only when a tactical render is assigned and it is not opaque.
        /// </summary>
        public bool Active
        {
            get { return TacticalRender != null && !TacticalRender.IsOpaque; }
        }

        public override bool InitializeComponent()
        {
            if (!base.InitializeComponent()) return false;           
            
            Game.Map.Streets.OnAreaChanged += OnStreetsChanged;
            Game.Map.Visibility.CurrentVisiblityChanged += Visibility_CurrentVisiblityChanged;
            return true;
        }

        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();           
            Game.Map.Streets.OnAreaChanged -= OnStreetsChanged;
            Game.Map.Visibility.CurrentVisiblityChanged -= Visibility_CurrentVisiblityChanged;
        }

        private void OnStreetsChanged(object sender, AreaChangeEventArgs e)
        {
            // Marks the meshes stale, and the base component calls Rebuild later instead of
            // rebuilding inside the event.
            ForceRebuild = true;
        }

        private void Visibility_CurrentVisiblityChanged(object sender, VisibilityChangedEventArgs e)
        {
            ForceRebuild = true;
        }
        
        protected override void Rebuild()
        {
            var log = new TimeLog();
            CreateMeshes((int)RenderQueue.STREETS);
        }

        private void CreateMeshes(int baseRenderQueue)
        {
            // Old jobs are dropped first, so each rebuild replaces the meshes instead of adding
            // copies.
            ClearRenderJobs();

            for (int i = 0; i < Materials.Length; i++)
            {
                var material = Materials[i];
                // Every street and track material is set to the same render queue.
                material.renderQueue = baseRenderQueue;
                // Street ids start at 1, so material 0 draws id 1 and material 2 draws id 3.
                CreateStreetMesh(i + 1, material);
            }

            for (int i = 0; i < TrackMaterials.Length; i++)
            {
                var material = TrackMaterials[i];
                material.renderQueue = baseRenderQueue;
                // Track ids are shifted left by 8: the first track material gives 256 and the
                // second 512. These stay apart from the 1-based street ids while there are fewer
                // than 256 street materials.
                CreateStreetMesh((i+1)<<8, material);
            }
        }

        private void CreateStreetMesh(int streetId, Material material)
        {
            
            var hexes = Game.Map.Streets.GetStreetHexes(streetId);

            if (hexes.Count > 0)
            {
                var source = new HighlightHexMeshSource();                
               
                foreach (var hex in hexes)
                {
                    var tile = _streetTiles.GetStreetTile(streetId, Game.Map.Streets, hex);

                    // Hexes the player has not discovered are left out, which is why a visibility
                    // change forces a rebuild.
                    if ( ! Game.Map.Visibility.CurrentLayer.IsDiscovered(hex) )
                    {
                        continue;                        
                    }
                    var field = new HexField(hex.X, hex.Y, 0, SegmentDirection.North);
                    source.PushHex(field, tile.Uv, tile.Rotation, HexEdge, UvEdge);
                }

                // A job is added only when the street id has at least one hex, even if none of
                // them were discovered.
                AddRenderJob(new RenderJob(source, material, false), 0);
            }
        }

        protected override void Render()
        {
            // Inactive streets still keep their jobs and only skip drawing, so becoming active
            // again needs no rebuild.
            if (!Active) return;
            base.Render();
        }
    }
}
