/*
 * Reply holding a map's data as one single string.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetMapDataResponse
    {
        public string data { get; set; }
    }
}
