namespace GalsaNia.BW.Game.Core.Missions
{
    /// <summary>
    /// The mission ends with the given team defeated: every other team wins.
    /// </summary>
    public class MissionFailed : Mission.IMissionEnd
    {
        private readonly int _team;

        public MissionFailed(int team)
        {
            _team = team;
        }

        public bool IsTeamVictorious(int playerTeam)
        {
            return playerTeam != _team;
        }
    }
}
