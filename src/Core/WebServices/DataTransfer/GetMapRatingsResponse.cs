/*
 * Response payload that holds the returned map ratings as one array.
 */
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
    public class GetMapRatingsResponse {

        public MapRating[] ratings;
    }
}
