using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Network;

namespace GalsaNia.BW.Game.Core.WebServices
{
    /// <summary>
    /// The account portal: a form post that answers with a bare object, not a JSON-RPC envelope.
    /// </summary>
    public class PortalService : BaseService
    {
        public PortalService(JsonRpcMessageQueue queue, string url) : base(queue, url)
        {
            getAccessToken = new PlainAsyncCall<DataTransfer.GetAccessTokenResponse>(url);
        }

        public AsyncCall<DataTransfer.GetAccessTokenResponse> getAccessToken { get; set; }

        public void GetAccessToken(string email, string password)
        {
            Call(getAccessToken, new Dictionary<string, string> { { "email", email }, { "password", password } });
        }
    }
}
