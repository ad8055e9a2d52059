/*
 * Builds a flat, textured and tinted quad mesh over hex cells: the public PushQuad overloads size
 * the quad from the hex edge length, the private one appends four vertices and two triangles, and
 * Colors stays parallel to the inherited vertex lists, copied into the mesh in Apply and emptied
 * with the base buffers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    internal class TacticalMeshSource : MeshSource
    {
        public List<Color32> Colors = null;

        public TacticalMeshSource()
        {
            Colors = new List<Color32>();
        }

        protected override void Apply(Mesh mesh)
        {
            base.Apply(mesh);
            mesh.colors32 = Colors.ToArray();
        }

        protected override void ClearBuffers()
        {
            base.ClearBuffers();
            Colors.Clear();
        }

        public void PushQuad(Core.Hex field, Color color, float edgeLength, Rect texRect)
        {
            // Half-width is the edge length and half-depth is edgeLength times HALF_SQRT_3, with
            // deltaZ stored negated.
            var deltaZ = -(edgeLength * HexGrid.HALF_SQRT_3);
            var deltaX = edgeLength;

            var pos = HexGrid.HexToWorldPos(field, edgeLength);

            PushQuad(pos, color, texRect, edgeLength, deltaX, deltaZ);

        }

        public void PushQuad(Core.Hex field, Color color, float edgeLength, Rect texRect, Vector2 scale)
        {
            // scale stretches the half-width and half-depth independently.
            var deltaZ = -(edgeLength * HexGrid.HALF_SQRT_3 * scale.y);
            var deltaX = (edgeLength * scale.x);

            var pos = HexGrid.HexToWorldPos(field, edgeLength);

            PushQuad(pos, color, texRect, edgeLength, deltaX, deltaZ);
        }

        private void PushQuad(Vector3 pos, Color color, Rect uvRect, float edgeLength, float deltaX, float deltaZ)
        {
            Reserve(4);
            // firstIdx is read before any vertex is added, so the indices below address exactly
            // this quad's four vertices.
            int firstIdx = Vertices.Count;

            // Vertices 0 and 1 share one z edge and take uvRect.yMax, vertices 2 and 3 the other
            // edge with yMin, while U follows x from xMin to xMax.
            PushVertex(new Vector3(pos.x - deltaX, pos.y, pos.z - deltaZ), new Vector2(uvRect.xMin, uvRect.yMax), color);
            PushVertex(new Vector3(pos.x + deltaX, pos.y, pos.z - deltaZ), new Vector2(uvRect.xMax, uvRect.yMax), color);
            PushVertex(new Vector3(pos.x + deltaX, pos.y, pos.z + deltaZ), new Vector2(uvRect.xMax, uvRect.yMin), color);
            PushVertex(new Vector3(pos.x - deltaX, pos.y, pos.z + deltaZ), new Vector2(uvRect.xMin, uvRect.yMin), color);

            Triangles.Add(firstIdx);
            Triangles.Add(firstIdx + 1);
            Triangles.Add(firstIdx + 2);

            Triangles.Add(firstIdx);
            Triangles.Add(firstIdx + 2);
            Triangles.Add(firstIdx + 3);
        }

        /// <summary>
        /// Every list gets one entry per vertex, with a fixed up normal and tangent, so all buffers
        /// stay the same length.
        /// </summary>
        private void PushVertex(Vector3 vtx, Vector2 uv, Color32 color)
        {
            Vertices.Add(vtx);
            UVs.Add(uv);
            Colors.Add(color);
            Normals.Add(Vector3.up);
            Tangents.Add(new Vector4(1f, 0f, 0f, 1f));
        }
    }
}
