namespace GalsaNia.BW.Game.Core.Missions
{
    /// <summary>
    /// The mission ends with the given team as the winner.
    /// </summary>
    public class MissionSucceded : Mission.IMissionEnd
    {
        private readonly int _winner;

        public MissionSucceded(int winner)
        {
            _winner = winner;
        }

        public bool IsTeamVictorious(int playerTeam)
        {
            return playerTeam == _winner;
        }
    }
}
