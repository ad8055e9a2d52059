/*
 * Request to update a map, sending its descriptor and its data string.
 */
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class UpdateMapRequest
    {
        public OnlineMapDescriptor mapDescriptor { get; set; }
        public string mapData { get; set; }
    }
}
