/*
 * Pairs a serialized game state with the players taking part.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Game
{
    public class GameDescriptor
    {
        public IGraphSerializer GameState { get; set; }
        public Player[] Players { get; set; }
    }
}
