/*
 * Response payload that holds watchlist entries as an array behind a plain get/set property.
 */
using GalsaNia.BW.Game.Core.Messaging;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
    public class GetWatchlistResponse {

        private WatchlistEntry[] _watchlist;

        public WatchlistEntry[] watchlist {
            get { return _watchlist; }
            set { _watchlist = value; }
        }
    }
}
