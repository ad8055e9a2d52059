/*
 * Event arguments for a unit gaining hit points, holding the gain as passed in.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class HealTakenEventArgs : UnitEventArgs
    {
        public int HPGain;

        public HealTakenEventArgs(Unit unit, int hpGain) : base(unit)
        {
            this.HPGain = hpGain;
        }
    }
}
