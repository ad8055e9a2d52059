/*
 * A plain data record for a turn: turn, game and player ids, a min/max order id pair and a
 * turnData string.
 */
using System.Runtime.CompilerServices;

namespace GalsaNia.BW.Game.Core.Model {
    public class OnlineGameTurn {
        public int turnId;
        public int gameId;
        public int playerId;
        public int minOrderId;
        public int maxOrderId;
        public string turnData;
    }
}
