/*
 * Declares an empty unit class that has no members or behavior.
 */
namespace GalsaNia.BW.Game.Core.Units
{
    public class BaseUnit
    {
    }
}
