/*
 * Empty CampaignNode subclass; CampaignCutscene and CampaignVideo both derive from it.
 */
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Maps
{
    public class CampaignIntermission : CampaignNode
    {

    }
}
