/*
 * Holds a savegame's integer id together with its data as one string.
 */
namespace GalsaNia.BW.Game.Core.Model
{
    public class OnlineGameSavegame
    {
        public int savegameId { get; set; }
        public string data { get; set; }

    }
}
