namespace GalsaNia.BW.Game.Core.Layers
{
    /// <summary>
    /// A fixed point that gives a team vision around it, until the given turn.
    /// </summary>
    public class VisionBeacon : VisibilityLayer.IViewer
    {
        public VisionBeacon()
        {
        }

        public VisionBeacon(int untilTurn)
        {
            UntilTurn = untilTurn;
        }

        public Hex Position { get; set; }
        public int VisionPoints { get; set; }
        public int UntilTurn { get; set; }
        public string ID { get; set; }

        /// <summary>
        /// A beacon does not move, so its last position is its position.
        /// </summary>
        public Hex LastPosition
        {
            get { return Position; }
        }
    }
}
