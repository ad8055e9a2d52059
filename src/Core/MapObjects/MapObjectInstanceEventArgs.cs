using System;

namespace GalsaNia.BW.Game.Core.MapObjects
{
    public class MapObjectInstanceEventArgs : System.EventArgs
    {
        public MapObjectInstanceEventArgs(Unity.Components.MapObjectManagerComponent.MapObjectInstance instance) { }
    }
}
