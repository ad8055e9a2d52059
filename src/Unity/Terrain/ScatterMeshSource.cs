using System;
using System.Linq;
using UnityEngine;
using GalsaNia.BW.Game.Unity.MathUtils;
using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Unity.Terrain
{
	/// <summary>
	///  Source for generation of meshes of small quads in the shape of symetric plane
	///  which positions are randomized and have a constant offset so as to coincide with corners 
	///  of a single HexGrid hex at the specified position. Useful for sprite batch-based biome
	///  foliage, which thus can evenly be placed on a single quad.
	/// </summary>
	class ScatterMeshSource : MeshSource
	{
		// minimum and maximum extend of relative quad sizes
		public float MinSize = 0.8f;
		public float MaxSize = 1.2f;

		// number of quads to be generated
		public int NumQuads = 20;

		// in radians, determines how chaotic the sequence of pushed positions would be
		public float Randomization = 0.5f;

		// offset of the starting position of the biome foliage texture
		// (used for determining sprites columns and rows)
		public Vector2 FoliageTextureOffset = Vector2.zero;

		// defines how many columns and rows in the biome foliage texture there are
		// (used to determine the size of each sprite)
		public Vector2 FoliageTextureSpriteRowsAndColumns = new Vector2(4.0f, 4.0f);

		// offset added to the index of the picked sprite in the texture
		public int FoliageTextureSpriteCount = 8;

		// offset mesh of the quad with the foliage texture
		public Vector3 FoliageMeshOffset = Vector3.zero;

		public ScatterMeshSource() : base()
		{
		}

		/// <summary>
		/// Adds quad with foliage to the mesh source. Used when combining the foliage
		/// with the terrain. It is assumed that the foliage is in the middle of the hex.
		/// </summary>
		/// <param name="field">Field.</param>
		/// <param name="edgeLength">Edge length.</param>
		public void PushHex(Hex field, float edgeLength)
		{
			// get tile uv width and height from foliage texture sprite settings
			int col = (int) FoliageTextureSpriteRowsAndColumns.x;
			int row = (int) FoliageTextureSpriteRowsAndColumns.y;

			Reserve(NumQuads * 4);

			// determine col and row using the FoliageTextureSpriteRowsAndColumns and other values
			// determine left upon and right lower corders using column and 
			// row, calculate width and height based on it

			int rnd;

			Vector3 pos = FoliageMeshOffset;

			// The hex centre is shifted back along -z by 0.65 of the edge length, so the single
			// quad stands behind the centre.
			Vector3 hexpos = HexGrid.HexToWorldPos(field, edgeLength) + new Vector3(0.0f, 0.0f, -0.65f * edgeLength);
			float frnd = Scrambler.Scramble(field.X, field.Y);
			// If frnd is 0.5 on a 4x4 grid, rnd = 0.5 * 16 / 2 + 8 = 12, which picks row 3, column
			// 0.
			rnd = (int) (frnd * col * row / 2.0f) + this.FoliageTextureSpriteCount;
			float size = (MaxSize - MinSize) * frnd + MinSize;

			int rowIndex = rnd / row;
			int colIndex = rnd % row;

			var pieceSize = new Vector2(1.0f / row, 1.0f / col);

			var uvStart = new Vector2(colIndex * pieceSize.x, rowIndex * pieceSize.y) + FoliageTextureOffset;

			var quadSize = new Vector2(size, size);
			PushQuad(hexpos + pos, quadSize, uvStart, uvStart + pieceSize);
		}

		/// <summary>
		/// Pushes hex with scatter mesh source
		/// </summary>
		/// <param name="field">Field.</param>
		/// <param name="edgeLength">Edge length.</param>
		public void PushHex(Hex field, float edgeLength, float overlap, bool tight = true)
		{
			Reserve(NumQuads * 4);
			Vector3 offset = new Vector3();
			Vector3 hexPos = HexGrid.HexToWorldPos(field, edgeLength);

			for (int i = 0; i < NumQuads; i++)
			{ 
				// determine variations

				// we maintain pre-calculated number of variations of size, rotation and offset
				// here we'll calculate actual values

				// we're generating 'y' offset and rotation (since 'y' is vertical
				// axis) pseudorandomly, based on precalculated sequences
				// of pseudorandom values

				float rnd = Scrambler.Scramble(field.X, field.Y, i);

				// distribute points evenly even in radius
				float percent = (float)i / (float)NumQuads;
				// The square root spreads the rings evenly by area rather than by radius. With
				// NumQuads = 20 and i = 5, percent is 0.25 and the radius is half of edgeLength +
				// overlap. Quad 0 always sits at the hex centre.
				float radius = (edgeLength + overlap) * (float)Math.Sqrt(percent);

				// obtain size in range from MinSize to MaxSize
				// randomize size based on 'percent'
				float rndSize = rnd * (1.0f - percent);
				// The random share shrinks as quads move outward, so outer quads drift towards
				// MinSize. With rnd 0.8 at percent 0.5, rndSize is 0.4.
				float size = MinSize * (1.0f - rndSize) + MaxSize * rndSize;

				// yet another random value, adding more variety
				float angle = i + Randomization * rnd;

				// Using i as an angle in radians turns each quad about 57 degrees from the
				// previous one. Randomization * rnd then adds jitter on top.
				offset = new Vector3((float)Math.Sin(angle) * radius, 0.0f, (float)Math.Cos(angle) * radius);

				// When rnd is in [0, 1), col falls in 0..7. Columns 0-3 and 4-7 then select two
				// sprite bands.
				int col = (int)(rnd * 8.0f);

				// we'll use the second two columns from the texture

				bool odd;
				Vector2 pieceSize;
				Vector2 uvStart;

				if (tight)
				{
					// we calcuate intervals for columns
					// col width is 0.25f
					// we're picking the middle two columns in our tile texture
					// and using a 2x1 tile, compensate for this when determining the
					// horizontal texture offset

					odd = (col / 4) % 2 == 1;

					// Values 4-7 take a tall 0.25 x 0.75 piece starting at v 0.25. Values 0-3 take
					// a 0.25 x 0.25 piece at v 0. The v origin depends on the piece height because
					// the two pieces start at different v.
					pieceSize = odd ? new Vector2(0.25f, 0.75f) : new Vector2(0.25f, 0.25f);
					uvStart = odd ? new Vector2((col % 4) / 4.0f, 0.25f) : new Vector2((col % 4) / 4.0f, 0.0f);

					// Quad height follows the piece height, so a 0.75-tall piece is three times as
					// tall as a 0.25 piece.
					Vector2 quadSize = new Vector2(size * 0.5f, pieceSize.y * size);
					PushQuad(hexPos + offset, quadSize, uvStart, uvStart + pieceSize);
				}
				else
				{
					// we calcuate intervals for columns
					// the texture has 4 columns and 2 rows over [0, 1]

					pieceSize = new Vector2(0.25f, 0.5f);
					// Values 0-3 map to the first row (v 0) and values 4-7 to the second row (v
					// 0.5).
					uvStart = new Vector2((col % 4) / 4.0f, (col / 4) / 2.0f);

					Vector2 quadSize = new Vector2(size * 0.5f, size);
					PushQuad(hexPos + offset, quadSize, uvStart, uvStart + pieceSize);
				}
			}
		}

		#region Helper Methods

		private void PushQuad(Vector3 pos, Vector2 size, Vector2 uv0, Vector2 uv1)
		{
			var v = Vertices.Count;

			// define coordinates relative to the position vector
			Vertices.Add(pos + new Vector3(-size.x * 0.5f, 0.0f, 0.0f));
			// The top edge leans back. (0.64, 0.77) is close to unit length, so the top stays
			// about size.y away from the base.
			Vertices.Add(pos + new Vector3(-size.x * 0.5f, size.y * 0.64f, size.y * 0.77f));
			Vertices.Add(pos + new Vector3(size.x * 0.5f, size.y * 0.64f, size.y * 0.77f));
			Vertices.Add(pos + new Vector3(size.x * 0.5f, 0.0f, 0.0f));

			// uv
			UVs.Add(uv0);
			// UV order matches the vertex order: base-left, top-left, top-right, base-right.
			UVs.Add(new Vector2(uv0.x, uv1.y));
			UVs.Add(uv1);
			UVs.Add(new Vector2(uv1.x, uv0.y));

			// normals and tangents
			for (int i = 0; i < 4; i++)
			{
				Normals.Add(new Vector3(0, 0, -1));
				Tangents.Add(new Vector4(0, 1, 0, 1));
			}

			// triangles
			Triangles.Add(v);
			// Both triangles share the v to v+2 diagonal and keep the same winding.
			Triangles.Add(v + 1);
			Triangles.Add(v + 2);

			Triangles.Add(v);
			Triangles.Add(v + 2);
			Triangles.Add(v + 3);
		}

		#endregion
	}
}
