/*
 * Carries one request's post data, method and URL to a writer thread and back with its result,
 * error and status.
 */
using System.Net;

namespace GalsaNia.BW.Game.Core.Network
{
    public class ProtoMessage
    {
        public string postData;
        public string method;
        public string url;
        
        public string result;
        public string error;
        public int requestId;
        public WebExceptionStatus status;
        public int tries = 0;
    }
}
