using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Terrain {
	/// <summary>
	/// HexGrid defines utility methods to handle hexgrid components in unity space.
	/// It uses the expected position function of the game, which is defined in Hex.GetPosition().
	/// <br/><br/>
	/// <em>
	/// This implementation uses a world size (horizontal distance between two hexes) of 1.0
	/// and the y coordinate (height of the field) will always be zero.
	/// </em>
	/// </summary>
	public class HexGrid {

		#region util vars
		/// <summary>
		/// Half of square-root of 3. This declares the offset between two fields
		/// horizontally or the offset between two low hexes.
		/// </summary>
		public const float HALF_SQRT_3 = 0.86602540378443864676372317075294f;
		/// <summary>
		/// 0.5
		/// </summary>
		public const float HALF = 0.5f;
		/// <summary>
		/// 1.0
		/// </summary>
		public const float ONE = 1.0f;

		/// <summary>
		/// CornerPos vectors are defined clockwise, starting in the left upper corner.
		/// <br/><br/>
		/// <em>
		/// Index of corner pos vector = index of corner in field
		/// </em>
		/// </summary>
		public static List<Vector3> CORNERS = new List<Vector3>{
			// Left high
			new Vector3(-HALF, 0, HALF_SQRT_3),
			// Right high
			new Vector3(HALF, 0, HALF_SQRT_3),
			// right
			new Vector3(ONE, 0, 0),
			// right low
			new Vector3(HALF, 0, -HALF_SQRT_3),
			// left low
			new Vector3(-HALF, 0, -HALF_SQRT_3),
			// left
			new Vector3(-ONE, 0, 0)};
		#endregion Util vars

		/// <summary>
		/// Determines if the given x belongs to a low field. This is used to shift rows properly.
		/// </summary>
		/// <returns><c>true</c>, if x is low column, <c>false</c> otherwise.</returns>
		/// <param name="x">Horizontal coordinate of the field.</param>
		public static bool IsLowCollumn(int x) {
			// C# % keeps the sign, so a negative odd x gives -1 and counts as a high column.
			return x % 2 == 1;
		}

		/// <summary>
		/// Hexes to world position.
		/// </summary>
		/// <returns>The world position of the given hex.</returns>
		/// <param name="x">X coordinate of the hex.</param>
		/// <param name="y">Y coordinate of the hex.</param>
		/// <param name="edgeLength">The edge length (horizontal distance between two hexes).</param>
		public static Vector3 HexToWorldPos (int x, int y, float edgeLength = 1.0f)
		{
			// Vertical spacing between rows is sqrt(3)*edge; columns are 1.5*edge apart.
			float sqrt3 = (float)(System.Math.Sqrt(3)*edgeLength);
			// low columns have an y offset of half sqrt (3)
			float yOffset = HexGrid.IsLowCollumn (x) ? -(sqrt3 / 2) : 0.0f;

			// Rows grow toward -z. Example, edge 1: (1,0) maps to (1.5, 0, -0.866) and (2,1) to
			// (3, 0, -1.732).
			return new Vector3(x * 1.5f * edgeLength, 0, -y * sqrt3 + yOffset);
		}

		/// <summary>
		/// Hexes to world position with a given hex.
		/// </summary>
		/// <returns>The world position of the given hex instance.</returns>
		/// <param name="field">Hex instance to get position from.</param>
		public static Vector3 HexToWorldPos(Hex field, float edgeLength = 1.0f)
		{
			return HexGrid.HexToWorldPos (field.X, field.Y, edgeLength);
		}

		/// <summary>
		/// Converts a give hex corner into the corresponding world position.
		/// </summary>
		/// <returns>The world position of the corner.</returns>
		/// <param name="x">X coordinate of the hex the corner is attached to.</param>
		/// <param name="y">Y coordinate of the hex the corner is attached to.</param>
		/// <param name="corner">The corner direction the corner is attached to.</param>
		/// <param name="edgeLegth">The edge length (horizontal distance between two hexes).</param>
		public static Vector3 CornerToWorldPos(int x, int y, CornerDirection corner, float edgeLength = 1.0f) 
		{
			
			Vector3 pos = HexGrid.HexToWorldPos (x, y, edgeLength);
			
			// center corner need no modification
			if(corner == CornerDirection.Center)
				return pos;
			
			// add corner offset
			pos += HexGrid.CORNERS [(int)corner] * edgeLength;
			return pos;
		}

		/// <summary>
		/// Converts a give hex corner into the corresponding world position
		/// </summary>
		/// <returns>The world position of the corner.</returns>
		/// <param name="corner">The hex corner instance.</param>
		/// <param name="edgeLegth">The edge length (horizontal distance between two hexes).</param>
		public static Vector3 CornerToWorldPos(HexCorner corner, float edgeLength = 1.0f) {
			return HexGrid.CornerToWorldPos (corner.X, corner.Y, corner.Dir, edgeLength);
		}

		/// <summary>
		/// Converts a given world position into the game grid space coordinates of
		/// the containing hex.
		/// </summary>
		/// <returns>The hex instance containing the given position.</returns>
		/// <param name="pos">The position to convert.</param>
		/// <param name="edgeLegth">The edge length (horizontal distance between two hexes).</param>
		public static Hex WorldToHex(Vector3 pos, float edgeLength = 1.0f) {
			float sqrt3 = (float)(System.Math.Sqrt(3) * edgeLength);
			
			// get grid x
			Vector2 gridFrac;
			// Fractional grid coordinates: x in column widths, y in row heights counted toward -z.
			gridFrac.x = pos.x / (1.5f * edgeLength);
			gridFrac.y = -pos.z / sqrt3;
			
			// get floored grid coordinates
			int baseX = (int)System.Math.Floor(gridFrac.x);
			int baseY = (int)System.Math.Floor(gridFrac.y);
			
			// get fraction
			float fracX = (gridFrac.x - baseX);
			float fracY = (gridFrac.y - baseY);
			float fracXinv = 1 - fracX;
			float fracYinv = 1 - fracY;
			// Distance from the middle of the row; the neighbour in the other column parity sits
			// at that half-row offset.
			float midDist = fracY - 0.5f;
			
			// low or high column?
			if (baseX % 2 == 0) {
				// high column
				double right = 0.75 * fracXinv * fracXinv + midDist * midDist;
				double leftLow = 0.75 * fracX * fracX + fracYinv * fracYinv;
				double leftHigh = 0.75 * fracX * fracX + fracY * fracY;
				
				// Ties fall through to the last branch.
				if (leftLow < right && leftLow < leftHigh) {
					// left low field
					return new Hex (baseX, baseY + 1);
				} else if (leftHigh < right && leftHigh < leftLow) {
					// left high field
					return new Hex (baseX, baseY);
				} else {
					// right field
					return new Hex (baseX + 1, baseY);
				}
			} else {
				// low column
				double left = 0.75 * fracX * fracX + midDist * midDist;
				double rightLow = 0.75 * fracXinv * fracXinv + fracYinv * fracYinv;
				double rightHigh = 0.75 * fracXinv * fracXinv + fracY * fracY;
				
				// Ties fall through to the left field.
				if (rightLow < left && rightLow < rightHigh) {
					// right low field
					return new Hex (baseX + 1, baseY + 1);
				} else if (rightHigh < left && rightHigh < rightLow) {
					// right high field
					return new Hex (baseX + 1, baseY);
				} else {
					// left field
					return new Hex (baseX, baseY);
				}
			}
			
		}

        public static Vector2 WorldPosToUV(Vector3 pos, float hScale, float vScale) {
			return new Vector2(pos.x * hScale, pos.z * vScale);
		}
	}

	/// <summary>
	/// Hex extensions.
	/// </summary>
	public static class HexExtensions {

		/// <summary>
		/// Converts a direction symbol into the 3D vector.
		/// </summary>
		/// <returns>The 3-dimensional vector the direction is representing.</returns>
		/// <param name="cornerDir">Corner dir.</param>
		public static Vector3 Vector(this CornerDirection cornerDir) {
			return HexGrid.CORNERS[(int)cornerDir];
		}

		/// <summary>
		/// Gets the vector of the given hex corner instance.
		/// </summary>
		/// <returns>The vector.</returns>
		/// <param name="corner">Corner.</param>
		public static Vector3 Vector(this HexCorner corner) {
			return HexGrid.CORNERS[(int)corner.Dir];
		}

		/// <summary>
		/// Gets the vector of a given hex segment instance.
		/// </summary>
		/// <returns>The vector</returns>
		/// <param name="segment">Segment.</param>
		public static Vector3 Vector(this HexSegment segment)
		{
			Vector3 ccw = HexGrid.CORNERS[(int)segment.CornerCCW.Dir];
			Vector3 cw = HexGrid.CORNERS[(int)segment.CornerCW.Dir];
			// The segment vector points to the edge midpoint, halfway between its two corners.
			return (ccw + cw) / 2;
		}
	}
}
