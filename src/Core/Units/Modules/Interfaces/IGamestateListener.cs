/*
 * Reads and writes its own saved state under a unit's node of the game state.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Units.Modules.Interfaces
{
    public interface IGamestateListener
    {
        void LoadGameState(IGraphSerializer unitNode);
        void SaveGameState(IGraphSerializer unitNode);
    }
}
