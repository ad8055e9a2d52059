/*
 * Plain data object for a request carrying a game id, a mail flag and message text.
 */
using System;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class SetIngameMessageRequest
    {
        public int gameId;
        public bool receiveMails;
        public String message;
    }
}
