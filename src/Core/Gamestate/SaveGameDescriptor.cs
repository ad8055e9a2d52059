/*
 * Extends GameDescriptor with a saved game's date, file name, name, campaign and campaign node
 * ids, and the map Guid.
 */
using System;

namespace GalsaNia.BW.Game.Core.Gamestate
{
    public class SaveGameDescriptor : GalsaNia.BW.Game.Core.Game.GameDescriptor
    {
        public DateTime Date { get; set; }
        public string Filename { get; set; }
        public string Name { get; set; }
        public int CampaignId { get; set; }
        public int CampaignNodeId { get; set; }
        public Guid MapGuid { get; set; }
    }
}
