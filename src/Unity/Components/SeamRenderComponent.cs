/*
 * Render component that places seam meshes along hex edges and requests a rebuild whenever the
 * ground area changes. Rebuild passes the seam render queue to CreateJobs. The helpers classify an
 * edge by the ground data of its neighbours, choose modular seam pieces and end caps, or scatter
 * several objects. Scatter positions come from Scramble, which is fed the edge coordinates and a
 * running seed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using Triangle = Geometry2D.Delaunay2D.Triangle;
using UnityEngine;
using GalsaNia.BW.Game.Unity.Rendering;
using GalsaNia.BW.Game.Unity.Terrain;
using GalsaNia.BW.Game.Unity.ScriptableObjects;
using GalsaNia.BW.Game.Unity.MathUtils;

namespace GalsaNia.BW.Game.Unity.Components {
    [AddComponentMenu("GalsaNia/Battleworlds/Rendering/Seams")]
    class SeamRenderComponent : RenderComponent {

        public class SeamRenderJob : PositionedRenderJob {
            public SeamRenderJob(SeamTemplate.SeamObject obj, Vector3 position)
                : base(new StaticMeshSource(obj.Mesh), obj.Material, false, position, obj.Rotation, obj.Scale) {
            }
        }
        public enum SeamShadows { Enabled, Disabled }
        /// <summary>
        /// When true, every UpdateComponent call requests a rebuild, not only calls after map
        /// changes.
        /// </summary>
        public bool AlwaysRebuild = true;

        public int RandomSeed = 123;

        private int _seed;

        /// <summary>
        /// CastShadows is set through the PositionedRenderJob type, so it is a shared static
        /// setting, not a per-job one; the OnAreaChanged subscription made here is removed in
        /// DeinitializeComponent.
        /// </summary>
        public override bool InitializeComponent() {
            if (!base.InitializeComponent())
                return false;
            
            PositionedRenderJob.CastShadows = false;
            Game.Map.Grounds.OnAreaChanged += OnMapChanged;

            return true;
        }

        public override void DeinitializeComponent() {
            base.DeinitializeComponent();

            // Unsubscribing stops the map from calling back into a deinitialized component.
            Game.Map.Grounds.OnAreaChanged -= OnMapChanged;
        }


        protected virtual void OnMapChanged(object sender, AreaChangeEventArgs e) {
            ForceRebuild = true;
        }

        /// <summary>
        /// ForceRebuild is set before base.UpdateComponent runs, so the base update sees it in the
        /// same call.
        /// </summary>
        public override void UpdateComponent(float dt) {
            if (AlwaysRebuild)
                ForceRebuild = true;

            base.UpdateComponent(dt);
        }


        protected override void Rebuild() {
            CreateJobs((int)RenderQueue.SEAM_OBJECTS);
        }


        /// <summary>
        /// Keeps only the pieces int.TryParse accepts, which tolerates surrounding spaces; e.g. "1,
        /// 2,x" gives [1, 2], and an empty string gives an empty array.
        /// </summary>
        private int[] ParseTypes(string typelist) {
            List<int> types = new List<int>();
            int ground = 0;
            string[] typeStrings = typelist.Split(',');
            foreach (string s in typeStrings) {
                if (int.TryParse(s, out ground))
                    types.Add(ground);
            }
            return types.ToArray();
        }

        private void CreateJobs(int renderQueue) {
            ClearData();
        }

        private bool IsSegmentOfType(HexSegment edge, int[] types) {
            int data = Game.Map.Grounds.GetData(edge);
            return types.Contains(data);
        }

        /// <summary>
        /// Looks at the counterparts of the counter-clockwise (a) and clockwise (b) neighbour
        /// edges: neither outer gives Concave, both gives Convex, only b gives Vexcave, and only a
        /// gives Cavex.
        /// </summary>
        private SegmentConnection GetEdgeStyle(HexSegment edge, int[] outerTypes) {
            int data = Game.Map.Grounds.GetData(edge);
            bool a = IsSegmentOfType(edge.NextCCW.Counterpart, outerTypes);
            bool b = IsSegmentOfType(edge.NextCW.Counterpart, outerTypes);

            if (!a && !b)
                return SegmentConnection.Concave;
            if (a && b)
                return SegmentConnection.Convex;
            if (!a && b)
                return SegmentConnection.Vexcave;
            return SegmentConnection.Cavex;
        }

        /// <summary>
        /// Places one seam piece at the edge's world position plus its edge vector, then adds an
        /// end cap at a corner for each side whose neighbouring counterpart has none of anyTypes.
        /// </summary>
        private void CreateModularObjects(HexSegment edge, ModularSeamTemplate tmpl, int[] outerTypes, int[] anyTypes) {
            int regid = GetRegionID(edge.X, edge.Y);
            Vector3 origin = HexGrid.HexToWorldPos(edge, 1f);
            SeamTemplate.SeamObject obj = tmpl.GetSeamObject(edge.Dir, GetEdgeStyle(edge, outerTypes));
            Vector3 offset = edge.Vector();
            AddRenderJob(new SeamRenderJob(obj, (origin + offset)), regid);

            // create terminal if needed
            if (!IsSegmentOfType(edge.NextCW.Counterpart, anyTypes)) {
                obj = tmpl.GetTerminalObject(edge.CornerCCW.Dir);
                offset = edge.CornerCW.Vector();
                AddRenderJob(new SeamRenderJob(obj, (origin + offset)), regid);
            }
            if (!IsSegmentOfType(edge.NextCCW.Counterpart, anyTypes)) {
                obj = tmpl.GetTerminalObject(edge.CornerCW.Dir);
                offset = edge.CornerCCW.Vector();
                AddRenderJob(new SeamRenderJob(obj, (origin + offset)), regid);
            }
        }

        private void CreateScatterObjects(HexSegment edge, ScatterSeamTemplate tmpl) {
            // Resetting _seed for each edge means that edge feeds Scramble the same inputs on
            // every rebuild.
            _seed = RandomSeed;
            int regid = GetRegionID(edge.X, edge.Y);
            for (int count = tmpl.Density, i = 0; i < count; i++) {
                // Each Rnd call advances _seed, so each object uses four distinct inputs: two here
                // and two in CalcOffset.
                SeamTemplate.SeamObject obj = tmpl.GetSeamObject(Rnd(edge), Rnd(edge));

                Vector3 origin = HexGrid.HexToWorldPos(edge, 1f);
                // The i-th of n objects gets its own tangent slice. With Density 4 and i 1 this
                // gives 0.25 + Rnd * 0.25.
                Vector3 offset = CalcOffset(edge, tmpl, (float)i / (float)count, 1f/count);
                offset.y += tmpl.VerticalOffset;
                AddRenderJob(new SeamRenderJob(obj, (origin + offset)), regid);
            }
        }

        private float Rnd(HexSegment edge) {
            // Only the third value changes between calls, because _seed++ is added to the
            // direction.
            return Scrambler.Scramble(new int[] { edge.X, edge.Y, (int)edge.Dir + _seed++ });
        }

        private Vector3 CalcOffset(HexSegment edge, ScatterSeamTemplate template, float minTangentRange, float tangentStep) {
            Vector3 normal = edge.Vector();
            Vector3 tangent;
            Vector3 offset;

            offset = normal * GameComponent.HexEdge * template.EdgeDistance(Rnd(edge));

            tangent = normal;
            // Swapping x and z and negating the new z turns the normal 90 degrees in the XZ plane;
            // e.g. (1, 0, 0) becomes (0, 0, -1).
            tangent.Set(tangent.z, tangent.y, -tangent.x);

            // With a Rnd value r, the input is minTangentRange + r * tangentStep; e.g. for the
            // third of four objects with r = 0.4 this gives 0.5 + 0.4 * 0.25 = 0.6.
            offset += tangent * GameComponent.HexEdge * template.TangentPlacement(minTangentRange + Rnd(edge) * tangentStep);

            return offset;
        }

    }

}
