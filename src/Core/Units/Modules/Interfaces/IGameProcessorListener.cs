/*
 * Notified when a player's turn starts, with a restart flag, and when it ends.
 */
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core.Units.Modules.Interfaces
{
    public interface IGameProcessorListener
    {
        void TurnStarted(Player player, bool isRestart);
        void TurnEnded(Player player);
    }
}
