using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    public class ColorHexMeshSource : MeshSource
    {
        public List<Color32> Colors = null;

        public ColorHexMeshSource()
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

        /// <summary>
        /// Adds an axis-aligned square of half-width edgeLength*sizeScale centred on the hex,
        /// coloured uniformly.
        /// </summary>
        public void PushQuad(Core.Hex field, Color color, float edgeLength, float sizeScale = 1)
        {
            //get position of active field
            Vector3 pos = HexGrid.HexToWorldPos(field, edgeLength);

            // deltaZ is negative, so vertices 0..3 run in the order that faces the triangles
            // upward.
            float deltaZ = -edgeLength*sizeScale;
            float deltaX = edgeLength*sizeScale;

            // Indices are taken before pushing, so triangles refer to this quad's own vertices.
            int firstIdx = Vertices.Count;

            Reserve(4);

            // add vertex
            PushVertex(new Vector3(pos.x - deltaX, pos.y, pos.z - deltaZ), color); // label no. 0
            PushVertex(new Vector3(pos.x + deltaX, pos.y, pos.z - deltaZ), color); // label no. 1
            PushVertex(new Vector3(pos.x + deltaX, pos.y, pos.z + deltaZ), color); // label no. 2
            PushVertex(new Vector3(pos.x - deltaX, pos.y, pos.z + deltaZ), color); // label no. 3

            //add triangles
            Triangles.Add(firstIdx);
            Triangles.Add(firstIdx + 1);
            Triangles.Add(firstIdx + 2);

            Triangles.Add(firstIdx);
            Triangles.Add(firstIdx + 2);
            Triangles.Add(firstIdx + 3);
        }

        //Draws a hexagon
        public void PushHex(Core.Hex field, Color color, float edgeLength, float sizeScale = 1)
        {
            // Pushes a centre vertex plus six corners and a fan of six triangles.
            const int numCorners = 6;
            Reserve(1 + numCorners);
            var firstIdx = Vertices.Count;
            var center = HexGrid.HexToWorldPos(field, edgeLength);

            PushVertex(center, color);

            // add vertex data
            for (int i = 0; i < numCorners; ++i)
            {
                //Get the vertex position
                var pos = center + edgeLength*sizeScale*HexGrid.CORNERS[i];

                //push vertex
                PushVertex(pos, color);

                ////each hexagon is seen as 6 different triangles,
                ////so we use shift parameter to refer to a different triangle EVERY
                ////single time in the loop

                var shift = i + 1;
                //get triangle points
                Triangles.Add(firstIdx);
                Triangles.Add(firstIdx + shift);
                // Wraps the sixth triangle back to corner 1: with shift 6 it gives firstIdx+1.
                Triangles.Add(firstIdx + shift % numCorners + 1);
            }
        }

        /// <summary>
        /// Every buffer gets exactly one entry per vertex; the mesh needs them equal in length.
        /// </summary>
        private void PushVertex(Vector3 vtx, Color32 color)
        {
            Vertices.Add(vtx);
            UVs.Add(Vector2.zero);
            Colors.Add(color);
            Normals.Add(Vector3.up);
            Tangents.Add(new Vector4(1f, 0f, 0f, 1f));
        }
    }
}
