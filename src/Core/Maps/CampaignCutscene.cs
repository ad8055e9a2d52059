/*
 * Campaign intermission node that stores a cutscene identifier string through a plain get/set
 * property.
 */
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Maps
{
    public class CampaignCutscene : CampaignIntermission
    {
        private string _cutsceneId;
        public string CutsceneId { get { return _cutsceneId; } set { _cutsceneId = value; } }
    }
}
