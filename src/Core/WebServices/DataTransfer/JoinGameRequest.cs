/*
 * Request to join a game, naming the game id and the team number.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class JoinGameRequest
    {
        public int gameId { get; set; }
        public int team { get; set; }
    }
}
