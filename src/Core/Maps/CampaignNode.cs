/*
 * Memberless abstract base for campaign node types such as CampaignMap.
 */
namespace GalsaNia.BW.Game.Core.Maps
{
    public abstract class CampaignNode
    {
    }
}
