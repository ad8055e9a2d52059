/*
 * Sorts maps by origin: official, custom, campaign, or one of two challenge kinds.
 */
namespace GalsaNia.BW.Game.Core.Maps
{
    public enum MapClassification
    {
        Official,
        Custom,
        Campaign,
        OfficialChallenge,
        CustomChallenge
    }
}
