namespace GalsaNia.BW.Game.Core.Missions
{
    public class MightThreshold : MissionTarget
    {
        public double Threshold { get; set; }
    }
}
