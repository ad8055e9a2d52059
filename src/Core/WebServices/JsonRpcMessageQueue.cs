using System;
using GalsaNia.BW.Game.Core.Network;

namespace GalsaNia.BW.Game.Core.WebServices
{
    public class JsonRpcMessageQueue
    {
        public JsonRpcMessageQueue(Action<System.Collections.IEnumerator> startCoroutine) { throw new NotImplementedException(); }

        public void Call(AsyncCall call, string v) { throw new NotImplementedException(); }

        public void CallJsonRpc(AsyncCall call, object[] parameters) { throw new NotImplementedException(); }

        public void Update() { throw new NotImplementedException(); }
    }
}
