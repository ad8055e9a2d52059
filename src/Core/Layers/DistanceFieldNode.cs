namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// One field of a distance field: the path cost to reach it from the nearest start and the
    /// node it was reached from (null for a start).
    /// </summary>
    public class DistanceFieldNode
    {
        public Hex HexPosition { get; set; }
        public int CostSoFar { get; set; }
        public DistanceFieldNode Previous { get; set; }
    }
}
