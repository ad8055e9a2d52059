/*
 * Lets a segment direction be reversed with extension-method syntax by handing it to
 * HexSegment.Reverse.
 */
namespace GalsaNia.BW.Game.Core
{
    public static class SegmentDirectionExtensions
    {
        /// <summary>
        /// The opposite direction.
        /// </summary>
        public static SegmentDirection Reverse(this SegmentDirection dir)
        {
            return HexSegment.Reverse(dir);
        }
    }
}
