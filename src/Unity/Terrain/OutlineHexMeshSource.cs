using System.Collections.Generic;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    /// <summary>
    /// The border of a set of fields: one quad along each hex edge whose neighbour is not in the
    /// set, lying just inside the set. UV x holds the field's distance from the origin, so the
    /// shader can let the outline grow outward.
    /// </summary>
    public class OutlineHexMeshSource : MeshSource
    {
        private const float LINE_WIDTH = 0.08f;

        private readonly List<Color32> _colors = new List<Color32>();

        public OutlineHexMeshSource()
        {
            Name = "OutlineHexMeshSource";
        }

        protected override void Apply(Mesh mesh)
        {
            base.Apply(mesh);
            mesh.colors32 = _colors.ToArray();
        }

        protected override void ClearBuffers()
        {
            base.ClearBuffers();
            _colors.Clear();
        }

        public void PushOutline(Core.Hex origin, IEnumerable<Core.Hex> fields, Color color, float hexEdge)
        {
            var set = new HashSet<Core.Hex>(fields);
            foreach (Core.Hex field in set)
            {
                Vector3 center = HexGrid.HexToWorldPos(field, hexEdge);
                float distance = field.Distance(origin);
                for (int dir = 0; dir < 6; dir++)
                {
                    if (set.Contains(field.GetNeighbour((Core.SegmentDirection)dir)))
                        continue;

                    // Edge dir runs from corner dir to corner dir + 1.
                    Vector3 a = center + hexEdge * HexGrid.CORNERS[dir];
                    Vector3 b = center + hexEdge * HexGrid.CORNERS[(dir + 1) % 6];
                    Vector3 inset = (center - (a + b) * 0.5f).normalized * (LINE_WIDTH * hexEdge);

                    Reserve(4);
                    int first = Vertices.Count;
                    PushVertex(a, color, distance);
                    PushVertex(b, color, distance);
                    PushVertex(b + inset, color, distance);
                    PushVertex(a + inset, color, distance);

                    Triangles.Add(first); Triangles.Add(first + 1); Triangles.Add(first + 2);
                    Triangles.Add(first); Triangles.Add(first + 2); Triangles.Add(first + 3);
                }
            }
        }

        private void PushVertex(Vector3 vtx, Color32 color, float distance)
        {
            Vertices.Add(vtx);
            UVs.Add(new Vector2(distance, 0));
            _colors.Add(color);
            Normals.Add(Vector3.up);
            Tangents.Add(new Vector4(1f, 0f, 0f, 1f));
        }
    }
}
