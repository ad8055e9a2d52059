using System.Collections.Generic;
using GalsaNia.BW.Game.Unity.Components;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    /// <summary>
    /// Fog hexes with soft borders: vertex alpha is 1 inside the fogged area and falls to 0 at the
    /// corners that touch an unfogged field, where the hex also grows by the overlap so the fade
    /// reaches into the free field.
    /// </summary>
    public class FadingHexMeshSource : MeshSource
    {
        private readonly List<Color32> _colors = new List<Color32>();

        /// <summary>
        /// The frame around the map from hex a to hex b: a band of the given width in hex edges,
        /// fading in over one hex edge outside the map border.
        /// </summary>
        public FadingHexMeshSource(Core.Hex a, Core.Hex b, int width)
        {
            Name = "FadingHexMeshSource Boundary";
            float edge = GameComponent.HexEdge;
            float halfHeight = HexGrid.HALF_SQRT_3 * edge;
            // Rows run toward -z and odd columns sit half a row lower.
            float left = HexGrid.HexToWorldPos(a.X, a.Y, edge).x - edge, right = HexGrid.HexToWorldPos(b.X, b.Y, edge).x + edge;
            float top = halfHeight - a.Y * 2 * halfHeight, bottom = -(b.Y + 1) * 2 * halfHeight;

            Reserve(12);
            PushRing(left, right, top, bottom, 0);
            PushRing(left - edge, right + edge, top + edge, bottom - edge, 1);
            PushRing(left - width * edge, right + width * edge, top + width * edge, bottom - width * edge, 1);
            PushBand(0, 4);
            PushBand(4, 8);
        }

        /// <summary>
        /// Hexes for the fogged fields. With visibility true a field counts as fogged while it is
        /// not visible, otherwise while it is not discovered.
        /// </summary>
        public FadingHexMeshSource(IEnumerable<Core.Hex> nodes, float hexEdge, Core.Layers.VisibilityLayer vis, float overlap, bool visibility)
        {
            Name = "FadingHexMeshSource";
            foreach (Core.Hex field in nodes)
            {
                Reserve(7);
                int first = Vertices.Count;
                Vector3 center = HexGrid.HexToWorldPos(field, hexEdge);
                PushVertex(center, 1f);
                for (int corner = 0; corner < 6; corner++)
                {
                    // Corner i lies between edge i - 1 and edge i.
                    bool fogged = IsFogged(vis, field.GetNeighbour((Core.SegmentDirection)((corner + 5) % 6)), visibility)
                        && IsFogged(vis, field.GetNeighbour((Core.SegmentDirection)corner), visibility);
                    float scale = fogged ? 1f : 1f + overlap;
                    PushVertex(center + hexEdge * scale * HexGrid.CORNERS[corner], fogged ? 1f : 0f);

                    Triangles.Add(first);
                    Triangles.Add(first + corner + 1);
                    Triangles.Add(first + (corner + 1) % 6 + 1);
                }
            }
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

        private static bool IsFogged(Core.Layers.VisibilityLayer vis, Core.Hex field, bool visibility)
        {
            // Fields beyond the map count as fogged, so the map border gets no fade.
            if (field.X < 0 || field.Y < 0 || field.X >= vis.Width || field.Y >= vis.Height) return true;
            return visibility ? !vis.IsVisible(field) : !vis.IsDiscovered(field);
        }

        // Corners top left, top right, bottom right, bottom left.
        private void PushRing(float left, float right, float top, float bottom, float alpha)
        {
            PushVertex(new Vector3(left, 0, top), alpha);
            PushVertex(new Vector3(right, 0, top), alpha);
            PushVertex(new Vector3(right, 0, bottom), alpha);
            PushVertex(new Vector3(left, 0, bottom), alpha);
        }

        // Two quads per side between the inner ring and the outer ring.
        private void PushBand(int inner, int outer)
        {
            for (int side = 0; side < 4; side++)
            {
                int i0 = inner + side, i1 = inner + (side + 1) % 4;
                int o0 = outer + side, o1 = outer + (side + 1) % 4;
                Triangles.Add(o0); Triangles.Add(o1); Triangles.Add(i1);
                Triangles.Add(o0); Triangles.Add(i1); Triangles.Add(i0);
            }
        }

        private void PushVertex(Vector3 vtx, float alpha)
        {
            Vertices.Add(vtx);
            UVs.Add(Vector2.zero);
            _colors.Add(new Color(1f, 1f, 1f, alpha));
            Normals.Add(Vector3.up);
            Tangents.Add(new Vector4(1f, 0f, 0f, 1f));
        }
    }
}
