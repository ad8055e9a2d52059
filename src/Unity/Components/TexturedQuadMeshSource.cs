/*
 * Builds one textured quad mesh between the world positions of two hex centers. UVs run from 0 to
 * 1 across it, normals point up and tangents lie along +x, and all of it is built in the
 * constructor between Reserve and Flush.
 */
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Unity.ScriptableObjects;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components {
    internal class TexturedQuadMeshSource : GalsaNia.BW.Game.Unity.Terrain.MeshSource {

		public TexturedQuadMeshSource(Hex topLeft, Hex bottomRight) {
			BuildQuadMesh(topLeft, bottomRight);
		}

		private void BuildQuadMesh(Hex topLeft, Hex bottomRight) {
			Reserve(4);

			Vector3 topLeftVtx = Unity.Terrain.HexGrid.HexToWorldPos(topLeft);
			Vector3 topRightVtx = Unity.Terrain.HexGrid.HexToWorldPos(bottomRight.X, topLeft.Y);
			Vector3 bottomRightVtx = Unity.Terrain.HexGrid.HexToWorldPos(bottomRight);
			Vector3 bottomLeftVtx = Unity.Terrain.HexGrid.HexToWorldPos(topLeft.X, bottomRight.Y);

			// If bottomRight.IsLow, subtracting a negative z moves both bottom corners by
			// +HALF_SQRT_3 along z: hex (1,2) at z ≈ -4.330 becomes ≈ -3.464.
			if(bottomRight.IsLow) {
				bottomRightVtx -= new Vector3(0.0f, 0.0f, -Terrain.HexGrid.HALF_SQRT_3);
				bottomLeftVtx -= new Vector3(0.0f, 0.0f, -Terrain.HexGrid.HALF_SQRT_3);
			}

			PushVertex(topLeftVtx, new Vector2(0.0f, 1.0f));
			PushVertex(topRightVtx, new Vector2(1.0f, 1.0f));
			PushVertex(bottomRightVtx, new Vector2(1.0f, 0.0f));
			PushVertex(bottomLeftVtx, new Vector2(0.0f, 0.0f));

			// When topLeft lies left of and above bottomRight, the corner order makes both
			// triangles clockwise seen from above, matching the up-facing normals.
			Triangles.Add(0);
			Triangles.Add(1);
			Triangles.Add(2);
			Triangles.Add(0);
			Triangles.Add(2);
			Triangles.Add(3);


			Flush();
		}

		private void PushVertex(Vector3 vtx, Vector2 uv) {
			Vertices.Add(vtx);
			UVs.Add (uv);
			Normals.Add(Vector3.up);
			Tangents.Add(new Vector4(1.0f, 0.0f, 0.0f, 1.0f));
		}

	}
}
