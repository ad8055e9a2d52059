/*
 * Request for global messages, sending a version string and a language string.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetGlobalMessagesRequest
    {
        public string version { get; set; }
        public string language { get; set; }
    }
}
