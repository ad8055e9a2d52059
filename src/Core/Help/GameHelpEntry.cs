/*
 * A tutorial entry type that adds no members of its own.
 */
namespace GalsaNia.BW.Game.Core.Help
{
    public class GameHelpEntry : TutorialEntry
    {
    }
}
