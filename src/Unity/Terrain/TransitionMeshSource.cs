/*
 * Builds mesh strips that blend along one edge of a hex cell, adding a second UV channel that
 * carries a blend weight. Each PushTransition call appends five vertices and three triangles at
 * the Height offset. Apply copies UV1s into the mesh's uv1, and ClearBuffers empties UV1s along
 * with the base buffers, keeping it aligned index for index with Vertices.
 */
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    public class TransitionMeshSource : MeshSource
    {
        /// <summary>
        /// One entry per vertex: x is the blend weight, 1 at the cell-edge corners and 0 at the
        /// outer points, and y is always 0.
        /// </summary>
        public List<Vector2> UV1s = null;

        public TransitionMeshSource() : base() {
            UV1s = new List<Vector2>();
        }

        protected override void Apply(Mesh mesh) {
            base.Apply (mesh);
            mesh.uv1 = UV1s.ToArray ();
        }

        protected override void ClearBuffers ()
        {
            base.ClearBuffers ();
            UV1s.Clear ();
        }

        /// <summary>
        /// Adds one entry to each buffer so all per-vertex lists stay the same length; UVs come
        /// from world position, so the texture tiles continuously across cells.
        /// </summary>
        private void PushVertex(Vector3 vtx, float uvScale, float blendFactor) {
            Vertices.Add (vtx);
            UVs.Add (HexGrid.WorldPosToUV (vtx, uvScale, uvScale));
            UV1s.Add (new Vector2 (blendFactor, 0));
            Normals.Add (Vector3.up);
            Tangents.Add (new Vector4 (1, 0, 0, 1));
        }

        /// <summary>
        /// Vertices 0 and 4 are the edge corners at full blend, 1 and 3 lie outward near those
        /// corners, and 2 is the outer middle. leftWide and rightWide choose whether an outer side
        /// point goes straight out along its corner direction or is pushed toward the other corner
        /// by overlap plus 15% of edgeLength.
        /// </summary>
        public void PushTransition(HexField field, SegmentDirection edgeDir, float edgeLength, float overlap, float textureWorldUnits, bool leftWide, bool rightWide) {
            // 5 points around edge
            Reserve (5);
            int iv = Vertices.Count;

            // For example, textureWorldUnits 4 gives uvScale 0.25, one texture repeat per 4 world
            // units.
            float uvScale = 1.0f / textureWorldUnits;

            Vector3 heightOffset = new Vector3 (0, _height, 0);
            Vector3 baseWorldPos = HexGrid.HexToWorldPos (field, edgeLength) + heightOffset;

            //segment corner positions.
            Vector3 vtxe = HexGrid.CORNERS[(int)edgeDir];
            // The modulo pairs edge 5 with corner 0.
            Vector3 vtxnext = HexGrid.CORNERS[((int)edgeDir + 1) % 6];

            {
                Vector3 pt = baseWorldPos + edgeLength * vtxe;
                PushVertex (pt, uvScale, 1.0f);
            }
            
            {
                Vector3 pt;

                if (leftWide) {
                    pt = baseWorldPos + (edgeLength + overlap) * vtxe;
                } else {
                    pt = baseWorldPos + edgeLength * vtxe + (overlap + edgeLength * 0.15f) * vtxnext;
                }

                PushVertex (pt, uvScale, 0);
            }

            {
                // c point
                Vector3 pt = baseWorldPos + (edgeLength + overlap) * 0.55f * (vtxe + vtxnext);
                // Scales the sum of both corner directions by 0.55 times (edgeLength + overlap);
                // with edgeLength 1 and overlap 0.2 the factor is 0.66.
                PushVertex (pt, uvScale, 0.0f);
            }

            {
                Vector3 pt;

                if (rightWide) {
                    pt = baseWorldPos + (edgeLength + overlap) * vtxnext;
                } else {
                    pt = baseWorldPos + edgeLength * vtxnext + (overlap + edgeLength * 0.15f) * vtxe;
                }

                PushVertex (pt, uvScale, 0.0f);
            }

            {
                Vector3 pt = baseWorldPos + edgeLength * vtxnext;
                PushVertex (pt, uvScale, 1.0f);
            }

            // Three triangles, (0,1,2), (0,2,4) and (2,3,4), fill the strip, all indexed from iv.
            Triangles.Add (iv + 0);
            Triangles.Add (iv + 1);
            Triangles.Add (iv + 2);
            Triangles.Add (iv + 0);
            Triangles.Add (iv + 2);
            Triangles.Add (iv + 4);
            Triangles.Add (iv + 2);
            Triangles.Add (iv + 3);
            Triangles.Add (iv + 4);
        }

        /// <summary>
        /// Vertical offset added to every point pushed afterwards; vertices already pushed keep the
        /// old height.
        /// </summary>
        private float _height = 0;
        public float Height {
            get {
                return _height;
            }
            set {
                _height = value;
            }
        }
    }
}
