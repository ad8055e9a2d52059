/*
 * Event arguments that carry a single Player to an event's handlers.
 */
namespace GalsaNia.BW.Game.Core.Game
{
    public class PlayerEventArgs : System.EventArgs
    {
        public PlayerEventArgs(Player currentPlayer)
        {
            Player = currentPlayer;
        }

        public Player Player { get; set; }
    }
}
