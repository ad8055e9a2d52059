/*
 * Builds a JSON-RPC 2.0 request string by hand: the parameters are serialized as one JSON array
 * and spliced between fixed text.
 */
#region Imports

using Newtonsoft.Json;

#endregion

namespace GalsaNia.BW.Game.Core.WebServices
{
  class JsonRpcCall
  {
    internal static string Call(int id, string method, params object[] parameters)
    {
      var serializedParams = JsonConvert.SerializeObject(parameters);
      return string.Concat("{\"jsonrpc\": \"2.0\", \"method\": \"", method, "\", \"params\": ", serializedParams, ", \"id\": ", id.ToString(), "}");
    }
  }
}
