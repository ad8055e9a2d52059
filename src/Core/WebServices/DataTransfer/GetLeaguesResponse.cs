/*
 * Reply carrying the league list as an array of online leagues.
 */
using GalsaNia.BW.Game.Core.League;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetLeaguesResponse
    {
        public OnlineLeague[] leagues { get; set; }
    }
}
