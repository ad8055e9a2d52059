using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
    public class RoundLog
    {
        public int Round { get; set; }
        public int OverallMight { get; set; }
        public Dictionary<int, TeamState> TeamStates { get; set; }
    }
}
