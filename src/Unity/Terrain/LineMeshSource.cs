using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Unity.Terrain
{
	/// <summary>
	/// A mesh source, which replaces the regular hex meshes by collection of quads forming a line, which are
	/// rendered with a transparent, additiv Unlit shader, typically for highlighting some hex selection.
	/// </summary>
	class LineMeshSource : MeshSource
	{
		/// <summary>
		/// Kept parallel to Vertices: each PushVertex adds exactly one color so colors32 matches
		/// the vertex count in Apply.
		/// </summary>
		public List<Color32> Colors = null;

		public LineMeshSource()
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

		public void PushHexLine(Hex start, Hex end, Color color, float linewidth, float edgeLength)
		{
			Vector3 startpos = HexGrid.HexToWorldPos(start, edgeLength);
			Vector3 endpos = HexGrid.HexToWorldPos(end, edgeLength);

			PushLine(startpos, endpos, color, linewidth);
		}

		/// <summary>
		/// Builds one quad of four vertices and two triangles per segment; consecutive segments do
		/// not share vertices.
		/// </summary>
		public void PushLine(Vector3 start, Vector3 end, Color color, float linewidth)
		{
			int baseIndex = Vertices.Count;
			Vector3 direction = end - start;
			// The cross product with up is perpendicular to the line in the xz plane; for a
			// vertical or zero-length segment it is zero and the division below yields NaN
			// vertices.
			Vector3 edir = Vector3.Cross(direction, Vector3.up);           // direction broadening
			edir.y = 0;                                                    // project on to xz plane
			// E.g. linewidth 0.2 gives a half-width of 0.1 on each side, total width 0.2.
			edir *= 0.5f * linewidth / edir.magnitude;                     // normalize and scale to thickness

			Reserve(4);

			PushVertex(start - edir, color);
			PushVertex(start + edir, color);
			PushVertex(end + edir, color);
			PushVertex(end - edir, color);

			// Winding 0-1-2 and 0-2-3 covers the quad start-, start+, end+, end-.
			Triangles.Add(baseIndex); Triangles.Add(baseIndex + 1); Triangles.Add(baseIndex + 2);
			Triangles.Add(baseIndex); Triangles.Add(baseIndex + 2); Triangles.Add(baseIndex + 3);
		}

		private void PushVertex(Vector3 vtx, Color32 color)
		{
			Vertices.Add(vtx);
			UVs.Add(Vector2.zero);
			Colors.Add(color);
			Normals.Add(Vector3.up);
			Tangents.Add(new Vector4(1, 0, 0, 1));
		}

	}
}
