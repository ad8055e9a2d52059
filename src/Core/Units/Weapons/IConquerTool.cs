/*
 * A tool that reports its conquer power for the unit using it.
 */
namespace GalsaNia.BW.Game.Core.Units.Weapons
{
    interface IConquerTool
    {
        int GetPower(Unit sourceUnit);
    }
}
