/*
 * Event data for one unit demining and removing another with a tool, handing source, target and
 * tool unchanged to the base class.
 */
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Weapons;

namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class DemineAndRemoveEventArgs : InteractWithUnitEventArgs
    {
        public DemineAndRemoveEventArgs(Unit sourceUnit, Unit targetUnit, Tool tool)
            : base(sourceUnit, targetUnit, tool)
        {
        }
    }
}
