using GalsaNia.BW.Game.Core.Layers;

namespace GalsaNia.BW.Game.Core.Units.Modules.Interfaces
{
    /// <summary>
    /// Denotes a class that will listen to <see cref="MapModule"/> events.
    /// </summary>
    public interface IMapListener
    {
        /// <summary>
        /// Placement callbacks; dir is the segment direction at the hex.
        /// </summary>
        void AddToMap(Map map, Hex field, SegmentDirection dir);
        void MoveTo(Hex field, SegmentDirection dir);
        void RemoveFromMap();

        /// <summary>
        /// Triggered when another unit moved onto the field occupied by this <see cref="Unit"/>, so this <see cref="Module"/> can interact with the new <see cref="Unit"/>.
        /// </summary>
        /// <param name="otherUnit"></param>
        /// <returns>The <see cref="Unit"/> we started moving on</returns>
        Unit OtherUnitMovedOnYou(Unit otherUnit);
    }
}
