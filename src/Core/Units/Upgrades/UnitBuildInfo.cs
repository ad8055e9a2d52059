/*
 * Holds a unit's build cost and build time as plain integers.
 */
namespace GalsaNia.BW.Game.Core.Units.Upgrades
{
    public class UnitBuildInfo
    {
        public int Cost { get; set; }
        public int Time { get; set; }
    }
}
