
namespace GalsaNia.BW.Game.Core.Game
{
    // Game mode for local multiplayer
    public class HotSeatGameMode : GameMode
    {
        // The game processor
        private GameProcessor _processor;

        /// <summary>
        /// Only stores the processor. No events are subscribed, so nothing needs releasing.
        /// </summary>
        public HotSeatGameMode(GameProcessor processor)
        {
            _processor = processor;
        }

        public override void EndTurn()
        {
        }
    }
}
