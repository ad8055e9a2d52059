/*
 * Counters for one team within one round, filled by the game log from deaths, team changes and
 * round ends.
 */
namespace GalsaNia.BW.Game.Core.Game
{
    public class TeamState
    {
        public int BuildingsConquered { get; set; }
        public int BuildingsDestroyed { get; set; }
        public int BuildingsLost { get; set; }
        public int Might { get; set; }
        public int UnitCount { get; set; }
        public int UnitsDestroyed { get; set; }
        public int UnitsLost { get; set; }
    }
}
