/*
 * A news message carrying the descriptor of a save game.
 */
using GalsaNia.BW.Game.Core.Gamestate;
namespace GalsaNia.BW.Game.Core.News
{
    public class SavegameNewsMessage : NewsMessage
    {
        public SaveGameDescriptor Descriptor { get; set; }
    }
}
