namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// One corner of the hex at (X, Y), or its centre. Corner n lies between segment n - 1 and
    /// segment n, so it is the counterclockwise end of segment n.
    /// </summary>
    public class HexCorner
    {
        public HexCorner(Hex hex, CornerDirection dir)
        {
            X = hex.X;
            Y = hex.Y;
            Dir = dir;
        }

        public CornerDirection Dir { get; set; }
        public int X { get; set; }
        public int Y { get; set; }

        public HexSegment SegmentCW
        {
            get { return new HexSegment(X, Y, SegDirCW(Dir)); }
        }

        public HexSegment SegmentCCW
        {
            get { return new HexSegment(X, Y, SegDirCCW(Dir)); }
        }

        /// <summary>
        /// The segment that runs counterclockwise from the corner.
        /// </summary>
        public static SegmentDirection SegDirCCW(CornerDirection dir)
        {
            return (SegmentDirection)(((int)dir + 5) % 6);
        }

        /// <summary>
        /// The segment that runs clockwise from the corner.
        /// </summary>
        public static SegmentDirection SegDirCW(CornerDirection dir)
        {
            return (SegmentDirection)(int)dir;
        }

        public override bool Equals(object obj)
        {
            HexCorner other = obj as HexCorner;
            return other != null && other.X == X && other.Y == Y && other.Dir == Dir;
        }

        public override int GetHashCode()
        {
            return (((X * 397) ^ Y) * 397) ^ (int)Dir;
        }
    }
}
