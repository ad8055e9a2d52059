/*
 * Event data that carries one placed map object instance from the map object manager component;
 * the instance cannot be changed after construction.
 */
namespace GalsaNia.BW.Game.Core.MapObjects
{
    public class MapObjectInstanceEventArgs : System.EventArgs
    {
        public MapObjectInstanceEventArgs(Unity.Components.MapObjectManagerComponent.MapObjectInstance instance)
        {
            Instance = instance;
        }

        public Unity.Components.MapObjectManagerComponent.MapObjectInstance Instance { get; private set; }
    }
}
