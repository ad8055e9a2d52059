/*
 * Event data for a changed unit that also records the team number the unit had before the change.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class UnitChangedEventArgs : UnitEventArgs
    {
        public int OldTeam;

        public UnitChangedEventArgs(Unit unit, int oldTeam) : base(unit)
        {
            this.OldTeam = oldTeam;
        }
    }
}
