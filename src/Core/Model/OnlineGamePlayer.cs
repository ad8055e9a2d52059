/*
 * Data record with public fields describing one player in an online game: ids for player, user,
 * savegame and game, plus team, display details, state and ratings.
 */
namespace GalsaNia.BW.Game.Core.Model
{
    public class OnlineGamePlayer
    {
        public int playerId;
        public int userId;
        public int savegameId;
        public OnlineGameSavegame savegame;
        public int gameId;
        public int team;
        public string name;
        public string color;
        public string state;
        public bool receive_mails;
        public string last_message;
        public int alliance;
        public int gameValue;
        public int rating;
    }
}
