/*
 * Reply to league creation: a success flag and a league id.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class CreateLeagueResponse
    {
        public bool result { get; set; }
        public int league_id { get; set; }
    }
}
