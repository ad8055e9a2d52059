/*
 * Marks unit events as order visualisations while adding nothing to the unit event data itself.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class UnitOrderVisualisationEventArgs : UnitEventArgs
    {
        public UnitOrderVisualisationEventArgs(Unit unit) : base(unit)
        {
        }

        public UnitOrderVisualisationEventArgs()
        {
        }
    }
}
