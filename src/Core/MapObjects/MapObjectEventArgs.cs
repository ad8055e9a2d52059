/*
 * Event data that carries one map object, set at construction and replaceable afterwards.
 */
namespace GalsaNia.BW.Game.Core.MapObjects
{
    public class MapObjectEventArgs : System.EventArgs
    {
        public MapObjectEventArgs(MapObject mo)
        {
            MapObject = mo;
        }

        public MapObject MapObject { get; set; }
    }
}
