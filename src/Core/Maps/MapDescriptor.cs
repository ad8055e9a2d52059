using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.Maps
{
    public class MapDescriptor
    {
        public MapDescriptor() { }

        public MapDescriptor(OnlineMapDescriptor desc) { throw new NotImplementedException(); }

        public Guid Uid { get; set; }
        public int MapId { get; set; }
        public string DisplayName { get; set; }
        public PlayerDescriptor[] Players { get; set; }
        public MapDescriptor.MapSize Size { get; set; }
        public string Description { get; set; }
        public int Creator { get; set; }
        public string PreviewImage { get; set; }
        public string[] Tags { get; set; }

        public string GetOverrideDescription(object language) { throw new NotImplementedException(); }

        public IEnumerable<string> GetOverrideDescriptionsLanguages() { throw new NotImplementedException(); }

        public void SetOverrideDescription(string v1, string v2) { throw new NotImplementedException(); }
        public enum MapSize { Small, Medium, Large, Huge }
    }
}
