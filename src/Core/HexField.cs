using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// A hex together with the ground type stored for it.
    /// </summary>
    public class HexField : Hex
    {
        /// <summary>
        /// The ground ids that count as water; filled when the ground definitions are loaded.
        /// </summary>
        public static HashSet<int> WATER_TYPE_IDS { get; set; } = new HashSet<int>();

        public HexField(int x, int y) : base(x, y)
        {
        }

        public HexField(int x, int y, int type, SegmentDirection direction) : base(x, y)
        {
            Type = type;
            Direction = direction;
        }

        public int Type { get; set; }
        public SegmentDirection Direction { get; set; }

        public static SegmentDirection NextCCW(SegmentDirection dir)
        {
            return HexSegment.CCW(dir);
        }

        public static SegmentDirection NextCW(SegmentDirection dir)
        {
            return HexSegment.CW(dir);
        }
    }
}
