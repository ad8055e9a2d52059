/*
 * Builds a flat, upward-facing mesh of highlighted hexagons. Each PushHex call appends a centre
 * vertex and six corner vertices, fanned into six triangles, and stores a per-hex delay in a
 * second UV channel. The Hex overloads convert the cell to a world position and forward to the
 * Vector3 overload. Apply then copies the delay buffer onto the mesh.
 */
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BW.Game.Core;


namespace GalsaNia.BW.Game.Unity.Terrain
{
    // Mesh source that builds each hex from a centre vertex and six corner vertices
    internal class HighlightHexMeshSource : MeshSource
    {
        private List<Vector2> UV1s = null;

        public HighlightHexMeshSource() :
            base()
        {
            Name = "HightlightHexMeshSource";
            UV1s = new List<Vector2>();
        }

        protected override void Apply(UnityEngine.Mesh mesh)
        {
            base.Apply(mesh);
            mesh.uv1 = UV1s.ToArray();
        }

        protected override void ClearBuffers()
        {
            base.ClearBuffers();
            Vertices.Clear();
            // Cleared together with the vertices so the delay list stays aligned with them.
            UV1s.Clear();
        }

        public void PushHex(GalsaNia.BW.Game.Core.Hex field, Vector2 uvPos, int dir, float edgeLength, float uvEdgeLength)
        {
            PushHex(HexGrid.HexToWorldPos(field, edgeLength), uvPos, dir, edgeLength, uvEdgeLength, 0.0f);
        }

        public void PushHex(GalsaNia.BW.Game.Core.Hex field, Vector2 uvPos, int dir, float edgeLength, float uvEdgeLength, float delay)
        {
            PushHex(HexGrid.HexToWorldPos(field, edgeLength), uvPos, dir, edgeLength, uvEdgeLength, delay);
        }

        public void PushHex(Vector3 pos, Vector2 uvPos, int dir, float edgeLength, float uvEdgeLength, float delay)
        {
            Reserve(7);

            // Index of this hex's centre vertex, so triangle indices stay correct when many hexes
            // share the buffers.
            int startIdx = Vertices.Count;

            Vertices.Add(pos);
            UVs.Add(uvPos);
            UV1s.Add(new Vector2(delay, 0));
            Normals.Add(Vector3.up);
            Tangents.Add(new Vector4(1.0f, 0.0f, 0.0f, 1.0f));

            for (int i = 0; i < 6; ++i)
            {
                Vector3 v = pos + edgeLength * HexGrid.CORNERS[i];
                Vertices.Add(v);
                // Rotates the UV corners by dir steps. For example, dir 2 at i 0 takes corner 4.
                int dirCorr = (i + 6 - dir) % 6;
                UVs.Add(uvPos + uvEdgeLength * new Vector2(HexGrid.CORNERS[dirCorr].x, HexGrid.CORNERS[dirCorr].z));
                UV1s.Add(new Vector2(delay, 0));
                Normals.Add(Vector3.up);
                Tangents.Add(new Vector4(1.0f, 0.0f, 0.0f, 1.0f));

                int j = i + 1;
                Triangles.Add(startIdx);
                Triangles.Add(startIdx + j);
                // The modulo wraps the last triangle back to the first corner: i 5 yields
                // startIdx, startIdx+6, startIdx+1.
                Triangles.Add(startIdx + (j % 6) + 1);
            }
        }
    }
}
