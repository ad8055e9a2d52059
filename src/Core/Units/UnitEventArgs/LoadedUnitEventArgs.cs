/*
 * Event data for one unit being loaded into another, naming both units and passing the container
 * unit to the base UnitEventArgs.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class LoadedUnitEventArgs : UnitEventArgs
    {
        public Unit ContainerUnit;
        public Unit LoadedUnit;

        public LoadedUnitEventArgs(Unit container, Unit loadedUnit) : base(container)
        {
            ContainerUnit = container;
            LoadedUnit = loadedUnit;
        }
    }
}
