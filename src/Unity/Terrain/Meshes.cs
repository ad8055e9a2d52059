using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Unity.Terrain
{
	/// <summary>
	///  Helper tool for creation of strip meshes.
	/// </summary>
	public class StripMeshSource
	{
		protected List<Vector3> Vertices = null;
		protected List<Vector2> UVs = null;
		protected List<Vector3> Normals = null;
		protected List<Vector4> Tangents = null;
		protected List<int> Triangles = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="StripMeshSource"/> class.
		/// </summary>
		/// <param name="segmentCount">Number of strip segments to pre-allocate.</param>
		public StripMeshSource(int segmentCount)
		{
			// n segments need n + 2 strip points.
			int vertCount = segmentCount + 2;
			int triangleCount = segmentCount * 3;
			Vertices = new List<Vector3>(vertCount);
			UVs = new List<Vector2>(vertCount);
			Normals = new List<Vector3>(vertCount);
			Tangents = new List<Vector4>(vertCount);
			Triangles = new List<int>(triangleCount * 3);
		}

		/// <summary>
		/// Pushes a new strip point.
		/// </summary>
		/// <param name="point">Vertex point.</param>
		/// <param name="normal">Vertex normal.</param>
		/// <param name="u">U texture coordinate.</param>
		public void PushPoint(Vector3 point, Vector3 normal, float u)
		{
			Vertices.Add(point);
			Normals.Add(normal);
			Tangents.Add(new Vector4(1, 0, 0, 1));
			int len = Vertices.Count;
			// Points alternate between the two strip edges: odd counts get v 0 and even counts get
			// v 1.
			switch (len % 2)
			{
				case 1: 
					UVs.Add(new Vector2(u, 0));
					break;
				
				case 0: 
					UVs.Add(new Vector2(u, 1));
					break;
			}
			// From the third point on, each point closes a triangle with the previous two.
			if (len > 2)
			{
				if (len % 2 == 1)
				{
					Triangles.Add(len - 3);
					Triangles.Add(len - 2);
					Triangles.Add(len - 1);
				}
				else
				{
					// Every other triangle swaps its last two indices, so all triangles keep one
					// winding.
					Triangles.Add(len - 3);
					Triangles.Add(len - 1);
					Triangles.Add(len - 2);
				}
			}
		}

		public void Apply(Mesh mesh)
		{
			mesh.vertices = Vertices.ToArray();
			mesh.uv = UVs.ToArray();
			mesh.normals = Normals.ToArray();
			mesh.tangents = Tangents.ToArray();
			// Indices are set after the vertex arrays, because Unity rejects indices past the
			// current vertex count.
			mesh.SetIndices(Triangles.ToArray(), MeshTopology.Triangles, 0);
			mesh.RecalculateBounds();
		}
	}

	/// <summary>
	/// Defines terrain altitude.
	/// </summary>
	/// <description>
	/// This array expects total allocation of
	/// ((2 + Width) + (Height + 1) / 2 * (Width * 3 + Width % 2))
	/// elements.
	/// For each Hex in use, this array contains:
	/// <para> for a vertex at center: 1 element </para>
	/// <para> for a vertices at the even, counter-clockwise corner:</para>
	/// <para> 1 element shared with the upper corner and 1 private
	/// element. Exception: at the bottom of a map, because
	/// uneven hexes are lower than even hexes, the second number on each
	/// scan matches Width % 2.</para>
	/// <para> for a vertices at the odd, counter-clockwise corner: 1
	/// element shared with the lower corner (not present in the lower edge
	/// of the map) and 1 private element. </para>
	/// <para> for a vertices at the even, clockwise corner: 1 element shared
	/// with the lower corner (not present in the lower edge of
	/// the map) and 1 private element. Exception: at the
	/// bottom of a map, because uneven hexes are lower than even hexes, the
	/// second number on each scan matches Width % 2.</para>
	/// <para> for a vertices at the odd, clockwise corner: 1 element shared
	/// with the upper corner and 1 private element. </para>
	/// <para> 1 element shared with the upper left corner and 1 element
	/// shared with the lower left corner if the map is wider than 2 cells.
	/// These elements are usually exclusively private to this corner.</para>
	/// <para> 1 element shared with the upper left corner and 1 element
	/// shared with the lower left corner.</para>
	/// </description>
	public class MapTopography
	{
		private int _width;
		private int _height;
		private int _line;
		private int _segLine;
		private int[] _lowOffsets = new int[7];
		private int[] _highOffsets = new int[7];
		private float[] _nodes = null;
		private float[] _bonus = null;
		Vector3[] _segmentNormals = null;

		/// <summary>
		/// Initializes a new instance of the <see cref="MapTopography"/> class.
		/// </summary>
		/// <param name="width">Horizontal dimension of the map, in hexes.</param>
		/// <param name="height">Vertical dimension of the map, in hexes.</param>
		public MapTopography(int width, int height)
		{
			_width = width;
			_height = height;

			// +: One odd line, one even line
			// width / 2: 1 vertex + 2 faces
			// width % 2: 1 vertex + 1 face

			_line = 2 + width / 2 * 3 + width % 2;

			// 1 line in vertex and face
			// height * 2: two lines per hex

			int hs2 = 2 + height * 2;
			// Height 3 gives hs2 = 8, so the array holds 8 * 9 + 4 = 76 nodes.
			int length = hs2 * _line + hs2 / 2;
			_nodes = new float[length];
			// Each hex gets seven bonus slots, selected by (int)Dir + 1.
			_bonus = new float[width * height * 7];
		
		}

		public void Clear()
		{
		}

		/// <summary>
		/// Calculates normal vectors at the center of each terrain segment (hex face).
		/// </summary>
		public void CalculateNormals()
		{
			// 3 vertices per horizontal hex, 1 + 2
			// one vertical height, two vertical hexes
			// one last vertex
			_segLine = 3 * _width;
			// Width 4 and height 3 give 12 * 7 = 84 segment normals.
			int length = _segLine * (_height * 2 + 1);
			_segmentNormals = new Vector3[length];
			for (int x = 0; x < _width; x++)
			{
				for (int y = 0; y < _height; y++)
				{
					for (int i = 0; i < 6; i++)
					{
						var s = new HexSegment(x, y, (SegmentDirection)i);
						int normalIndex = SegmentIndex(s);
						// This reads _nodes, so it must run again after heights change. It must
						// also run before any SampleNormal or GetNormal call, since
						// _segmentNormals is null until then.
						_segmentNormals[normalIndex] = CalculateNormal(s);
					}
				}
			}
		}

		//--------------------------------------------------------------------------
		/// <summary>
		/// Verifies if segment index is in range.
		/// </summary>
		/// <returns><c>true</c>, if segment is in range, <c>false</c> otherwise.</returns>
		/// <param name="segment">Index to check.</param>
		private bool Contains(HexSegment segment)
		{
			// This checks only hex coordinates; the direction is ignored.
			return segment.X >= 0 && segment.X < _width && segment.Y >= 0 && segment.Y < _height;
		}

		private int SegmentIndex(HexSegment segment)
		{
			// our first index is the start of the indices of 
			// the current line of odd and even hexes.
			// In each line there are 3 vertices * _width
			// of odd and even hexes, so we add it.
			int i = segment.X * 3;

			// next, multiply y by 2, because in each line
			// there are odd and even hexes passed, which
			// doubles size of the lines we need to pass
			int high = segment.Y * 2 * _segLine + i;

			// if we're in the even line (low)
			if (HexGrid.IsLowCollumn(segment.X)) high += _segLine;
			// The south segments sit one segment line below the north segments of the same hex.
			int low = high + _segLine;

			switch (segment.Dir)
			{
				case SegmentDirection.NorthWest:
					return high;

				case SegmentDirection.North:
					return high + 1;

				case SegmentDirection.NorthEast:
					return high + 2;

				case SegmentDirection.SouthWest:
					return low;

				case SegmentDirection.South:
					return low + 1;

				case SegmentDirection.SouthEast:
					return low + 2;
			}

			// will never reach here
			return 0;
		}

		/// <summary>
		/// Smooths normals around a corner.
		/// </summary>
		/// <returns>The normal.</returns>
		/// <param name="corner">Corner to sample the normal at.</param>
		public Vector3 SampleNormal(HexCorner corner)
		{
			var ret = new Vector3();

			// if we're resampling normal for the hex center
			if (corner.Dir == CornerDirection.Center)
			{
				// just count in all neighbour segments
				var segTest = corner.SegmentCW;
				for (int i = 0; i < 6; i++)
				{
					ret += _segmentNormals[SegmentIndex(segTest)];
					segTest = segTest.NextCCW;
				}
			}
			else
			{              
				// remembering the BW segment formation around plane vertex
				// and making sure that we're not dealing with
				// indices out of range...
				var counted = new List<HexSegment>(6);

				// These are the two segments of this hex meeting at the corner, their counterparts
				// across the edges, and one further neighbour each way. Segments off the map are
				// skipped.
				counted.Add(corner.SegmentCCW);
				counted.Add(counted.Last().Counterpart);
				counted.Add(counted.Last().NextCCW);
				counted.Add(corner.SegmentCW);
				counted.Add(counted.Last().Counterpart);
				counted.Add(counted.Last().NextCW);

				int i;
				foreach (var segTest in counted)
				{
					if (Contains(segTest))
					{
						i = SegmentIndex(segTest);
						ret += _segmentNormals[i];
					}
				}
			}

			// All counted normals weigh the same. If none were counted, normalizing the zero
			// vector returns zero.
			return ret.normalized;
		}

		/// <summary>
		/// Obtain normal at the specified segment with weighted
		/// sampling of neighbouring normals (e. g. different blur).
		/// </summary>
		/// <returns>The normal.</returns>
		/// <param name="segment">Segment.</param>
		public Vector3 SampleNormal(HexSegment segment, float horizontalBias, float verticalBias)
		{
			// normal sample at the middle of the segment
			Vector3 ret = _segmentNormals[SegmentIndex(segment)];

			// adding normals from the neigbouring segments in vertical direction
			int i;
			Vector3 n;
			// A positive bias blends in the segment across the edge. A negative bias blends in the
			// smoothed centre normal, weighted by the bias magnitude.
			if (verticalBias > 0 && Contains(segment.Counterpart))
			{
				i = SegmentIndex(segment.Counterpart);
				n = _segmentNormals[i];
				ret += n * verticalBias;
			}
			else if (verticalBias < 0)
			{
				Vector3 n2 = SampleNormal(segment.CornerCenter);
				ret += n2 * -verticalBias;
			}

			// adding normals from the neigbouring segments in horizontal direction
			Vector3 n1;
			if (horizontalBias > 0)
			{
				i = SegmentIndex(segment.NextCW);
				n1 = _segmentNormals[i];
				ret += n1 * horizontalBias;
			}
			else if (horizontalBias < 0)
			{
				i = SegmentIndex(segment.NextCCW);
				n1 = _segmentNormals[i];
				ret += n1 * -horizontalBias;
			}

			// With both biases at zero, this is the segment's own normal.
			return ret.normalized;
		}

		/// <summary>
		/// Returns ready to use normal of the segment.
		/// </summary>
		/// <returns>The normal.</returns>
		/// <param name="segment">Segment.</param>
		public Vector3 GetNormal(HexSegment segment)
		{
			return _segmentNormals[SegmentIndex(segment)];
		}

		private Vector3 CalculateNormal(HexSegment segment)
		{
			// Positions use edge length 1, so the normal depends only on stored heights against a
			// unit hex.
			Vector3 a = HexGrid.HexToWorldPos(segment, 1.0f);
			a.y = _nodes[NodeIndex(segment.X, segment.Y, CornerDirection.Center)];
			var b = HexGrid.CornerToWorldPos(segment.CornerCCW, 1.0f);
			b.y = _nodes[NodeIndex(segment.CornerCCW)];
			var c = HexGrid.CornerToWorldPos(segment.CornerCW, 1.0f);
			c.y = _nodes[NodeIndex(segment.CornerCW)];
			// The operand order sets which side the normal faces; swapping b and c flips it.
			return Vector3.Cross(b - a, c - a).normalized;
		}

		/// <summary>
		/// Sets the height.
		/// </summary>
		/// <param name="field">Hex corner to set the height at.</param>
		/// <param name="normalizedHeight">Normalized height.</param>
		public void SetHeight(HexCorner field, float normalizedHeight, float cornerBonusHeight = 0.0f)
		{
			int i = NodeIndex(field);
 
			_nodes[i] = normalizedHeight;

			// For hex (2,1) on a width-5 map, the slot is (2 + 5) * 7 + Dir + 1 = 50 + Dir.
			i = (field.X + field.Y * _width) * 7 + ((int) field.Dir + 1);
			_bonus[i] = cornerBonusHeight;
		}

		/// <summary>
		/// Gets the height of the corner.
		/// </summary>
		/// <returns>Terrain corner height value.</returns>
		/// <param name="field">Hex corner to obtain the height at.</param>
		public float GetHeight(HexCorner field)
		{
			return _nodes[NodeIndex(field)];
		}
		
		/// <summary>
		/// Gets the bonus height of the corner.
		/// </summary>
		/// <returns>Terrain corner bonus height value.</returns>
		/// <param name="field">Hex corner to obtain the height at.</param>
		public float GetCornerBonus(HexCorner field)
		{
			int i = (field.X + field.Y * _width) * 7 + ((int) field.Dir + 1);
			return _bonus[i];
		}

		/// <summary>
		/// Determines whether hex at the specified segment requires more complex rendering.
		/// </summary>
		/// <returns><c>true</c> if the specified hex is complex; otherwise, <c>false</c>.</returns>
		public bool IsComplex(HexSegment segment)
		{
			// Only an exactly upward normal counts as simple. Segments off the map are never
			// complex.
			return Contains(segment) ? Vector3.Dot(GetNormal(segment), Vector3.up) < 1.0f : false;
		}

		//--------------------------------------------------------------------------

		private int NodeIndex(HexCorner corner)
		{
			return NodeIndex(corner.X, corner.Y, corner.Dir);
		}
//--------------------------------------------------------------------------
		private int NodeIndex(int x, int y, CornerDirection dir)
		{
			// set index to miniimal element in current vertical collumn
			int i = x / 2 * 3;

			// recalculate the index for the middle of the hex column
			int mid = (y * 2 + 1) * _line + i;

			// idices to upper and underlying node
			int upper = mid - _line;
			int lower = mid + _line;

			// if we are in one of the lower columns, we need to offset
			// indices by two position, because of larger amount
			// of indices obtained by the counter-clockwise and closing cw corner
			if (HexGrid.IsLowCollumn(x))
			{
				// Low columns sit half a hex lower, so their indices move down a line and over.
				upper += _line + 2;
				mid += _line + 1;
				lower += _line + 2;
			}

			switch (dir)
				{
				case CornerDirection.Center:
					return mid + 1;

				case CornerDirection.NorthWest:
					return upper;

				case CornerDirection.NorthEast:
					return upper + 1;

				case CornerDirection.East:
					return mid + 2;

				case CornerDirection.SouthEast:
					return lower + 1;

				case CornerDirection.SouthWest:
					return lower;

				case CornerDirection.West:
					return mid;
			}
			
			// will never reach here
			return 0;
		}
	}
}
