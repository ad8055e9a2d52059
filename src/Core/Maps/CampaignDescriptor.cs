/*
 * Holds a campaign's id, texts, image name, node map, save-game reference and follow-up id as
 * plain settable properties, with no checks on any value assigned.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Gamestate;

namespace GalsaNia.BW.Game.Core.Maps
{
    public class CampaignDescriptor
    {
        private int _campaignId;
        private string _campaignName;
        private string _description;
        private string _lockedDescription;
        private string _imageName;
        /// <summary>
        /// Stays null until a caller assigns Nodes, because the constructor creates no dictionary.
        /// </summary>
        private Dictionary<int, CampaignNode> _nodes;
        private SaveGameDescriptor _saveGameToLoad;
        private int _followUpCampaignId;

        public int CampaignId { get { return _campaignId; } set { _campaignId = value; } }
        public string CampaignName { get { return _campaignName; } set { _campaignName = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        public string LockedDescription { get { return _lockedDescription; } set { _lockedDescription = value; } }
        public string ImageName { get { return _imageName; } set { _imageName = value; } }
        public Dictionary<int, CampaignNode> Nodes { get { return _nodes; } set { _nodes = value; } }
        /// <summary>
        /// SaveGame reads and writes the _saveGameToLoad field.
        /// </summary>
        public SaveGameDescriptor SaveGame { get { return _saveGameToLoad; } set { _saveGameToLoad = value; } }
        public int FollowUpId { get { return _followUpCampaignId; } set { _followUpCampaignId = value; } }

        /// <summary>
        /// Sets nothing, so every string, Nodes and SaveGame start null and both ids start at 0.
        /// </summary>
        public CampaignDescriptor()
        { }
    }
}
