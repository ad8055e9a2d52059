/*
 * Payload carrying a turn id, close-turn flag, game value and OnlineGameOrder array.
 */
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class LogOrdersRequest
    {
        public int turnId;
        public bool closeTurn;
        public int gameValue;

        public OnlineGameOrder[] orders;
    }
}
