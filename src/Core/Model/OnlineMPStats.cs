/*
 * Declares OnlineMPStats, a class that has no members at all.
 */
namespace GalsaNia.BW.Game.Core.Model
{
    public class OnlineMPStats
    {
    }
}
