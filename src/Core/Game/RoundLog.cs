using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    /// <summary>
    /// The state of each team at the end of a round, keyed by team.
    /// </summary>
    public class RoundLog
    {
        public int Round { get; set; }
        public int OverallMight { get; set; }
        public Dictionary<int, TeamState> TeamStates { get; set; }

        public RoundLog()
        {
            TeamStates = new Dictionary<int, TeamState>();
        }
    }
}
