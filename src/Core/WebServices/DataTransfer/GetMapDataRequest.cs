/*
 * Request for one map's data, naming the map by integer id.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetMapDataRequest
    {
        public int id { get; set; }
    }
}
