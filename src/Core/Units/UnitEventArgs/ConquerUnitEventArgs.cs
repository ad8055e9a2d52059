/*
 * Event data for one unit conquering another with a tool, adding the conquer power that the tool
 * computes on demand.
 */
using GalsaNia.BW.Game.Core.Units.Weapons;

namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class ConquerUnitEventArgs : InteractWithUnitEventArgs
    {
        public ConquerUnitEventArgs(Unit sourceUnit, Unit targetUnit, Tool tool)
            : base(sourceUnit, targetUnit, tool)
        {
        }

        public int ConquerPower
        {
            get
            {
                // Recomputed on every read, and the tool must implement IConquerTool for this to
                // yield a value.
                return (Tool as IConquerTool).GetPower(Unit);
            }
        }
    }
}
