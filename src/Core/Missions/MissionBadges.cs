namespace GalsaNia.BW.Game.Core.Missions
{
    public class MissionBadges
    {
        public int MaxRounds { get; set; }
        public int MaxUnitsLost { get; set; }
    }
}
