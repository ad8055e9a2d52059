/*
 * Request for the orders of one turn, named by turn id.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetOrdersRequest
    {
        public int turnId { get; set; }
    }
}
