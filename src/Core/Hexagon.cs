/*
 * Defines the direction and connection enums used for hex cells. There are six corner directions
 * with Center as -1, segment connection kinds that each take one bit, and six segment directions
 * with None as 6.
 */
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Utils;
using UnityEngine;

namespace GalsaNia.BW.Game.Core
{
    public enum CornerDirection
    {
        Center = -1,
        NorthWest = 0,
        NorthEast = 1,
        East = 2,
        SouthEast = 3,
        SouthWest = 4,
        West = 5
    }

    /// <summary>
    /// Each value is a distinct bit, so kinds can be combined with bitwise OR.
    /// </summary>
    public enum SegmentConnection
    {
        // ReSharper disable once InconsistentNaming
        Terminal = 1 << 0,
        // ReSharper disable once InconsistentNaming
        Convex = 1 << 1,
        // ReSharper disable once InconsistentNaming
        Concave = 1 << 2,
        Vexcave = 1 << 3,
        Cavex = 1 << 4
    }

    public enum SegmentDirection
    {
        North = 0,
        NorthEast = 1,
        SouthEast = 2,
        South = 3,
        SouthWest = 4,
        NorthWest = 5,
        None = 6
    }
}
