/*
 * Reply to joining a league: a success flag and a league id.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class JoinLeagueResponse
    {
        public bool result { get; set; }
        public int league_id { get; set; }
    }
}
