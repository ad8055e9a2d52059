/*
 * Request payload that holds the single id whose map ratings are requested.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer {
    public class GetMapRatingsRequest {

        public int id;

    }
}
