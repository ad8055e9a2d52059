/*
 * Request payload holding the id of a game to leave.
 */
using System;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class LeaveGameRequest
    {
        public Int32 gameId;
    }
}
