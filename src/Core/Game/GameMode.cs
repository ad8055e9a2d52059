/*
 * Abstract base for game modes; each subclass must define how a turn ends.
 */
namespace GalsaNia.BW.Game.Core.Game
{
    public abstract class GameMode
    {
        public abstract void EndTurn();
    }
}
