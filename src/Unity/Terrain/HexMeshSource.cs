/*
 * Builds hex-tile terrain geometry into the vertex, UV, tangent, normal and index buffers
 * inherited from MeshSource, plus a second UV channel of its own. Each PushHex call appends one
 * hex after the vertices already stored, so its indices are offsets from the vertex count read at
 * the start of the push. The flat path writes a centre vertex and six corner vertices, joined as a
 * six-triangle fan. The segment paths instead split the hex into six wedges whose heights, corner
 * bonuses and normals come from the MapTopography given to the constructor. ClearBuffers and Apply
 * keep the extra UV channel in step with the base buffers.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain
{
    /// <summary>
    /// Mesh generator for high detail meshes, suitable for gameplay and interactions. Not suitable for LODs.
    /// </summary>
    internal class HexMeshSource : MeshSource
    {
        /// <summary>
        /// Second UV channel, filled in lockstep with Vertices: one entry per vertex.
        /// </summary>
        private List<Vector2> UV1s = null;
        /// <summary>
        /// Chooses, per wedge direction, between the ten-vertex detailed wedge and the three-vertex
        /// simple wedge; the elements start false.
        /// </summary>
        private bool[]        _complexity = new bool[6];
        private MapTopography _topo = null;

        public HexMeshSource(MapTopography topography)
        {
            UV1s = new List<Vector2>();
            _topo = topography;
        }

        /// <summary>
        /// Clears UV1s together with the base buffers so the next batch starts with lists of equal
        /// length.
        /// </summary>
        protected override void ClearBuffers()
        {
            base.ClearBuffers();
            UV1s.Clear();
        }

        /// <summary>
        /// Unity rejects a uv1 array whose length differs from the vertex count, so every vertex
        /// push must add exactly one UV1 entry.
        /// </summary>
        protected override void Apply(Mesh mesh)
        {
            base.Apply(mesh);
            mesh.uv1 = UV1s.ToArray();
        }
    
        /// <summary>
        /// Pushes into this mesh a hexagon defined by _topography_. The size of the hex and mesh detail is determined by _edgeLength_
        /// The UV of the mesh pushed can also be controlled using _atlasOffset_, in terms of terrain atlas indeces.
        /// </summary>
        public void PushHex(HexField field, float edgeLength, float textureWorldUnits, Vector2 atlasOffset)
        {
            const int useSimpleMesh = 1;

            if (useSimpleMesh != 0)
            {
                // One centre vertex plus six corners.
                Reserve(7);
                PushFlatHex(field, edgeLength, textureWorldUnits, atlasOffset);
                return;
            }

            int totalVerts = 0;
            // The sum must match what the wedge methods push: 10 vertices for PushSegment and 3
            // for PushSimpleSegment.
            for (int i = 0; i < 6; ++i)
                totalVerts += _complexity[i] ? 10 : 3;

            Reserve(totalVerts);
            for (int i = 0; i < 6; ++i)
            {
                HexSegment seg = new HexSegment(field, (SegmentDirection)i);
                if (_complexity[i])
                    PushSegment(seg, edgeLength, textureWorldUnits);
                else
                    PushSimpleSegment(seg, edgeLength, textureWorldUnits);
            }
        }

        private void PushFlatHex(HexField field, float edgeLength, float textureWorldUnits, Vector2 atlasOffset)
        {
            HexCorner center = new HexCorner(field, CornerDirection.Center);
            float height = 0f;

            Vector3 centerPos = HexGrid.HexToWorldPos(field, edgeLength);
            // The flat hex lies at height zero.
            centerPos.y = height * edgeLength;

            // UVs are world position divided by textureWorldUnits, so with 4 units a point 2 units
            // along maps to 0.5; textureWorldUnits must be nonzero.
            float uvScale = 1.0f / textureWorldUnits;

            // The indices below are relative to this count, so hexes already in the buffers are
            // left untouched.
            int baseIdx = Vertices.Count;

            // Hex center vertex
            Vertices.Add(centerPos);
            UVs.Add(HexGrid.WorldPosToUV(centerPos, uvScale, uvScale));
            // atlasOffset is stored on each vertex rather than baked into the UVs, so a shader can
            // choose the atlas tile.
            UV1s.Add(atlasOffset);
            Tangents.Add(new Vector4(1, 0, 0, 1));
            Normals.Add(Vector3.up);

            // Hex outer vertices
            for (int c = 0; c < 6; ++c)
            {
                Vector3 cornerPos = centerPos + edgeLength * HexGrid.CORNERS[c];

                Vertices.Add(cornerPos);
                UVs.Add(HexGrid.WorldPosToUV(cornerPos, uvScale, uvScale));
                UV1s.Add(atlasOffset);
                Tangents.Add(new Vector4(1, 0, 0, 1));
                Normals.Add(Vector3.up);

                int nextIdx = c + 1;
                Triangles.Add(baseIdx);
                Triangles.Add(baseIdx + nextIdx);
                // The modulo wraps the last triangle: for c = 5, nextIdx is 6, and 6 % 6 + 1 gives
                // 1, so the fan closes on the first corner at baseIdx + 1.
                Triangles.Add(baseIdx + nextIdx % 6 + 1);
            }
        }

        private Vector2 Wrap(Vector2 vector2)
        {
            return new Vector2((vector2.x - (int)vector2.x) / 6.0f, (vector2.y - (int)vector2.y) / 6.0f);
        }

        private void PushSimpleSegment(HexSegment seg, float edgeLength, float textureWorldUnits)
        {
            int baseIdx = Vertices.Count;

            float uvScale = 1.0f / textureWorldUnits;
            // Heights are in edge-length units and are multiplied by edgeLength below.
            float centerHeight = _topo.GetHeight(seg.CornerCenter);

            Vector3 basePos = HexGrid.HexToWorldPos(seg, edgeLength) + new Vector3(0, centerHeight * edgeLength, 0);
            PushVtx(basePos, uvScale);
            PushVtx(basePos + edgeLength * seg.CornerCCW.Vector(), uvScale);
            PushVtx(basePos + edgeLength * seg.CornerCW.Vector(), uvScale);

            // PushVtx adds no normal, so the normals for the three vertices are added here
            // alongside the indices.
            for (int i = 0; i < 3; ++i)
            {
                Triangles.Add(baseIdx + i);
                Normals.Add(Vector3.up);
            }
        }

        /// <summary>
        /// Compiles the mesh for a given hex segment.
        /// </summary>
        private void PushSegment(HexSegment seg, float edgeLength, float textureWorldUnits)
        {
            float centerHeight = _topo.GetHeight(seg.CornerCenter);
            float ccwHeight = _topo.GetHeight(seg.CornerCCW);
            float cwHeight = _topo.GetHeight(seg.CornerCW);

            Vector3 basePos = HexGrid.HexToWorldPos(seg, edgeLength);
            float uvScale = 1.0f / textureWorldUnits;

            int baseIdx = Vertices.Count;
            Vector3 center = basePos + new Vector3(0, centerHeight * edgeLength, 0);
            // Vector from the raised centre to the counter-clockwise corner, including the height
            // difference between them.
            Vector3 ccwPart = edgeLength * seg.CornerCCW.Vector() + new Vector3(0, (ccwHeight - centerHeight) * edgeLength, 0);
            // The corner bonus lifts the inner vertex nearest that corner and is scaled by
            // edgeLength, like the heights.
            Vector3 ccwBoost = Vector3.up * _topo.GetCornerBonus(seg.CornerCCW) * edgeLength;
            Vector3 cwPart = edgeLength * seg.CornerCW.Vector() + new Vector3(0, (cwHeight - centerHeight) * edgeLength, 0);
            Vector3 cwBoost = Vector3.up * _topo.GetCornerBonus(seg.CornerCW) * edgeLength;


            // Midpoint of the outer edge, relative to the centre; its lift is the average of both
            // corner bonuses, reduced to 80 percent.
            Vector3 realCenter = 0.5f * (ccwPart + cwPart);
            Vector3 realCenterBoost = 0.5f * (ccwBoost + cwBoost) * 0.8f;

            // Outer edge running from the counter-clockwise corner to the clockwise corner; the
            // outer row divides it into thirds.
            Vector3 plane = cwPart - ccwPart;
            
            // Base triangle
            PushVtx(center, uvScale); Normals.Add(_topo.SampleNormal(seg.CornerCenter));
            PushVtx(center + 0.33f * ccwPart, uvScale); Normals.Add(_topo.SampleNormal(seg, -1, -1));
            PushVtx(center + 0.33f * cwPart, uvScale); Normals.Add(_topo.SampleNormal(seg, 1, -1));

            // Top face
            PushVtx(center + 0.66f * ccwPart + ccwBoost, uvScale); Normals.Add(_topo.SampleNormal(seg, -1, 0));
            PushVtx(center + 0.7f * realCenter + realCenterBoost, uvScale); Normals.Add(_topo.SampleNormal(seg, 0, 0));
            PushVtx(center + 0.66f * cwPart + cwBoost, uvScale); Normals.Add(_topo.SampleNormal(seg, 1, 0));

            // Outsides
            PushVtx(center + ccwPart, uvScale); Normals.Add(_topo.SampleNormal(seg.CornerCCW));
            PushVtx(center + ccwPart + 0.33f * plane, uvScale); Normals.Add(_topo.SampleNormal(seg, 0, 1));
            PushVtx(center + ccwPart + 0.66f * plane, uvScale); Normals.Add(_topo.SampleNormal(seg, 0, 1));
            PushVtx(center + cwPart, uvScale); Normals.Add(_topo.SampleNormal(seg.CornerCW));

            // Mesh topology
            PushTriangleIndices(baseIdx);
        }

        /// <summary>
        /// The indices assume PushSegment's vertex order: 0 is the centre, 1 and 2 the inner pair,
        /// 3 to 5 the raised top face and 6 to 9 the outer edge; eight triangles join them.
        /// </summary>
        private void PushTriangleIndices(int tri)
        {
            Triangles.Add(tri);
            Triangles.Add(tri + 1);
            Triangles.Add(tri + 2);

            Triangles.Add(tri + 1);
            Triangles.Add(tri + 3);
            Triangles.Add(tri + 4);

            Triangles.Add(tri + 1);
            Triangles.Add(tri + 4);
            Triangles.Add(tri + 2);

            // top
            Triangles.Add(tri + 2);
            Triangles.Add(tri + 4);
            Triangles.Add(tri + 5);

            Triangles.Add(tri + 3);
            Triangles.Add(tri + 6);
            Triangles.Add(tri + 7);

            Triangles.Add(tri + 3);
            Triangles.Add(tri + 7);
            Triangles.Add(tri + 4);

            Triangles.Add(tri + 4);
            Triangles.Add(tri + 7);
            Triangles.Add(tri + 8);

            Triangles.Add(tri + 4);
            Triangles.Add(tri + 8);
            Triangles.Add(tri + 5);

            Triangles.Add(tri + 5);
            Triangles.Add(tri + 8);
            Triangles.Add(tri + 9);
        }

        /// <summary>
        /// Normals are not written here, so each caller must add one per vertex to keep Normals
        /// aligned. UV1 is fixed at (1, 0) for these vertices.
        /// </summary>
        private void PushVtx(Vector3 vtx, float uvScale)
        {
            Vertices.Add(vtx);
            UVs.Add(HexGrid.WorldPosToUV(vtx, uvScale, uvScale));
            UV1s.Add(new Vector2(1, 0));
            Tangents.Add(new Vector4(1, 0, 0, 1));
        }
    }
}
