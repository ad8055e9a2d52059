using System;
using GalsaNia.BW.Game.Core.Network;

namespace GalsaNia.BW.Game.Core.WebServices
{
    public class PortalService : BaseService
    {
        public PortalService(JsonRpcMessageQueue queue, string url) : base(queue, url) { }

        public AsyncCall<DataTransfer.GetAccessTokenResponse> getAccessToken { get; set; }

        public void GetAccessToken(string email, string password) { throw new NotImplementedException(); }
    }
}
