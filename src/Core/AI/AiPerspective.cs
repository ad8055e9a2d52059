/*
 * Gives AI code access to one game instance and lets it submit orders, which go straight to that
 * game's order dispatcher.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.AI
{
    public class AiPerspective
    {
        private readonly GameInstance _game;

        public GameInstance Game
        {
            get { return _game; }
        }

        public AiPerspective(GameInstance context)
        {
            this._game = context;
        }

        /// <summary>
        /// Passes the order unchanged to the dispatcher of the game given at construction.
        /// </summary>
        public void QueueOrder(Order order)
        {
            _game.OrderDispatcher.Queue(order);
        }
    }
}
