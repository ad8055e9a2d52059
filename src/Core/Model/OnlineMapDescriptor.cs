using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Model
{
    public class OnlineMapDescriptor
    {
        public List<string> tags { get; set; }
        public OnlineMapType mapType { get; set; }
        public byte[] uid { get; set; }
    }
}
