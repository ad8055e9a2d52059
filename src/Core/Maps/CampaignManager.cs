using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Maps
{
    public class CampaignManager
    {
        public EventHandler<CutsceneEventArgs> OnCutsceneCompleted { get; set; }

        public int GetMissionNumber(int campaignId, int campaignNodeId) { throw new NotImplementedException(); }

        public void Load(IGraphSerializer campaignsNode) { throw new NotImplementedException(); }

        public void LoadCampaigns(string streamingAssetsPath, string v1, bool v2) { throw new NotImplementedException(); }

        public void Save(IGraphSerializer campaignsNode) { throw new NotImplementedException(); }
    }
}
