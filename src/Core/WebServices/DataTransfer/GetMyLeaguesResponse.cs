/*
 * Data-transfer shape holding a myLeagues array of OnlineLeague values.
 */
using GalsaNia.BW.Game.Core.League;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetMyLeaguesResponse
    {
        public OnlineLeague[] myLeagues { get; set; }
    }
}
