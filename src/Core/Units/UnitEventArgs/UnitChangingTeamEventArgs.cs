/*
 * Event data for a unit changing team, carrying the unit and its new team number.
 */
namespace GalsaNia.BW.Game.Core.Units.UnitEventArgs
{
    public class UnitChangingTeamEventArgs : UnitEventArgs
    {
        public UnitChangingTeamEventArgs(Unit unit, int newTeam) : base(unit)
        {
            NewTeam = newTeam;
        }

        public int NewTeam { get; set; }
    }
}
