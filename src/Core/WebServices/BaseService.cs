/*
 * Base for web service clients: keeps a service URL and a shared message queue, and sends calls
 * through the queue either as a form-encoded string or as JSON-RPC arguments.
 */
using System.Collections.Generic;
using System.Text;
using GalsaNia.BW.Game.Core.Network;

namespace GalsaNia.BW.Game.Core.WebServices {
	public class BaseService {

		protected string url;
		protected void Call(AsyncCall call, Dictionary<string, string> parameters)
		{
			StringBuilder sb = new StringBuilder();
			foreach(var kv in parameters)
			{
				// Values are percent-escaped but keys are not, and every pair ends in "&": a key a
				// with value "x y" gives "a=x%20y&".
				sb.Append(kv.Key + "=" + System.Uri.EscapeDataString(kv.Value) + "&");
			}
			queue.Call(call, sb.ToString());
		}

		protected void CallJsonRpc(AsyncCall call, params object[] parameters) {
			queue.CallJsonRpc(call, parameters);
		}

		private JsonRpcMessageQueue queue;

		public BaseService(JsonRpcMessageQueue queue, string url) {
			this.url = url;
			this.queue = queue;
		}


	}
}
