/*
 * How a modifier changes a property: replace it, add to it, or multiply it.
 */
namespace GalsaNia.BW.Game.Core.Units.Properties
{
    public enum PropertyModifierOperation
    {
        SET,
        ADD,
        MULTIPLY
    }
}
