/*
 * Root event data for unit events, holding the unit; the parameterless constructor leaves it null
 * for subclasses to set.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class UnitEventArgs : System.EventArgs
    {
        public UnitEventArgs(Unit unit)
        {
            Unit = unit;
        }

        public UnitEventArgs()
        {
        }

        public GalsaNia.BW.Game.Core.Units.Unit Unit { get; set; }
    }
}
