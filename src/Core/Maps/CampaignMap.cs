using System;

namespace GalsaNia.BW.Game.Core.Maps
{
    /// <summary>
    /// A campaign node played as a map, named by the map's guid.
    /// </summary>
    public class CampaignMap : CampaignNode
    {
        public Guid MapGuid { get; set; }
    }
}
