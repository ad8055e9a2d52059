/*
 * Event data for a unit's death, carrying the unit and the damage source passed in.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class DieEventArgs : UnitEventArgs
    {
        public DieEventArgs(Unit unit, IDamageSource source) : base(unit)
        {
            Source = source;
        }

        public IDamageSource Source { get; set; }
    }
}
