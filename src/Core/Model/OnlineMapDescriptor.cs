using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Model
{
    /// <summary>
    /// A map as the map service lists it; id names it in getMapData, deleteMap and the ratings.
    /// </summary>
    public class OnlineMapDescriptor
    {
        public int id { get; set; }
        public string name { get; set; }
        public int revision { get; set; }
        public List<string> tags { get; set; }
        public OnlineMapType mapType { get; set; }
        public byte[] uid { get; set; }
        public OnlineMapPlayerDescriptor[] players { get; set; }
    }
}
