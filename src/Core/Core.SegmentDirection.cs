using System;

namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// Identifies one edge of the hex at (X, Y) by its direction. It is a value type, so every
    /// Next/Opposite/Counterpart call returns a new segment.
    /// </summary>
    public struct HexSegment
    {
        #region Public fields
        public int X;
        public int Y;
        public SegmentDirection Dir;
        #endregion

        public HexSegment(int x, int y, SegmentDirection dir = SegmentDirection.North)
        {
            this.X = x;
            this.Y = y;
            this.Dir = dir;
        }

        public HexSegment(Hex hex, SegmentDirection dir = SegmentDirection.North)
        {
            this.X = hex.X;
            this.Y = hex.Y;
            this.Dir = dir;
        }

        public static implicit operator Hex(HexSegment field)
        {
            return new Hex(field.X, field.Y);
        }

        public Hex Hex
        {
            get { return new Hex(this.X, this.Y); }
        }

        /// <summary>
        /// Returns a value indicating if the segment is low.
        /// </summary>
        public bool IsLow { get { return (X % 2 == 1); } }
        /// <summary>
        /// Returns a value indicating if the segment is high.
        /// </summary>
        public bool IsHigh { get { return (X % 2 == 0); } }

        /// <summary>
        /// Returns the segment's first counterclockwise neighbour.
        /// </summary>
        /// <remarks>
        /// In Hex-speak, this doesn't mean the neighbour hex segment to this one, but the next one in
        /// the SAME HEX, one step counterclockwise.
        /// </remarks>
        public static SegmentDirection CCW(SegmentDirection dir)
        {
            // Adding 5 instead of subtracting 1 keeps the value non-negative, so direction 0 wraps
            // to 5 rather than -1. This relies on the six directions being numbered 0 to 5.
            int dirValue = ((int)dir + 5) % 6;
            return (SegmentDirection)dirValue;
        }

        /// <summary>
        /// Returns the segment's first clockwise neighbour.
        /// </summary>
        /// <remarks>
        /// In Hex-speak, this doesn't mean the neighbour hex segment to this one, but the next one in
        /// the SAME HEX, one step clockwise.
        /// </remarks>
        public static SegmentDirection CW(SegmentDirection dir)
        {
            // Wraps at six, so direction 5 becomes 0.
            int dirValue = ((int)dir + 1) % 6;
            return (SegmentDirection)dirValue;
        }

        /// <summary>
        /// Gets the reverse direction.
        /// </summary>
        public static SegmentDirection Reverse(SegmentDirection dir)
        {
            // Shifts by half a turn: 1 becomes 4 and 4 becomes 1 again.
            return (SegmentDirection)(((int)dir + 3) % 6);
        }

        /// <summary>
        /// Gets the first counterclockwise neighbour for the segment.
        /// </summary>
        /// <remarks>
        /// In Hex-speak, this doesn't mean the neighbour hex segment to this one, but the next one in
        /// the SAME HEX, one step counterclockwise.
        /// </remarks>
        public HexSegment NextCCW
        {
            get
            {
                return new HexSegment(this, CCW(this.Dir));
            }
        }

        /// <summary>
        /// Gets the first clockwise neighbour for the segment.
        /// </summary>
        /// <remarks>
        /// In Hex-speak, this doesn't mean the neighbour hex segment to this one, but the next one in
        /// the SAME HEX, one step clockwise.
        /// </remarks>
        public HexSegment NextCW
        {
            get
            {
                return new HexSegment(this, CW(this.Dir));
            }
        }

        /// <summary>
        /// The opposite edge of the same hex, unlike Counterpart, which moves to the neighbouring
        /// hex.
        /// </summary>
        public HexSegment Opposite
        {
            get
            {
                return new HexSegment(this.X, this.Y, Reverse(Dir));
            }
        }

        /// <summary>
        /// Gets the counterpart of the hex segment (the matching segment in the neighbour hex).
        /// </summary>
        public HexSegment Counterpart
        {
            get
            {
                // The same physical edge seen from the other side: the neighbour in Dir, facing
                // back with the reversed direction.
                Hex neighbour = this.Hex.GetNeighbour(Dir);
                return new HexSegment(neighbour, Reverse(Dir));
            }
        }

        // Convert
        internal static CornerDirection CornerDirectionCCW(SegmentDirection neighbour)
        {
            // The counterclockwise corner uses the segment's own index, so segment and corner
            // numbering must stay aligned.
            return (CornerDirection)neighbour;
        }

        // Convert
        internal static CornerDirection CornerDirectionCW(SegmentDirection neighbour)
        {
            // The clockwise corner is the next index, so segment 5 ends at corner 0.
            int dirValue = ((int)neighbour + 1) % 6;
            return (CornerDirection)dirValue;
        }


        /// <summary>
        /// Gets the hex corner adjoining this segment  in the center of it.
        /// </summary>
        public HexCorner CornerCenter
        {
            get
            {
                // The centre corner is the same for every direction of this hex.
                return new HexCorner(this.Hex, CornerDirection.Center);
            }
        }

        /// <summary>
        /// Gets the hex corner adjoining this segment  in the counterclockwise direction.
        /// </summary>
        public HexCorner CornerCCW
        {
            get
            {
                return new HexCorner(this.Hex, CornerDirectionCCW(this.Dir));
            }
        }

        /// <summary>
        /// Gets the hex corner adjoining this segment in the clockwise direction.
        /// </summary>
        public HexCorner CornerCW
        {
            get
            {
                return new HexCorner(this.Hex, CornerDirectionCW(this.Dir));
            }
        }

        public override string ToString()
        {
            return "[" + X + "," + Y + "," + Dir + "]";
        }
    }

}
