/*
 * Campaign intermission node that stores a video identifier string through a plain get/set
 * property.
 */
using GalsaNia.BW.Game.Core.Resources.Serialization;
namespace GalsaNia.BW.Game.Core.Maps
{
    public class CampaignVideo : CampaignIntermission
    {
        private string _videoId;
        public string VideoId { get { return _videoId; } set { _videoId = value; } }
    }
}
