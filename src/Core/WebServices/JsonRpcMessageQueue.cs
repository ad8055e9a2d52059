/*
 * Tracks each outgoing web call under an integer request id until its reply arrives. Send assigns
 * the id, files the call in the pending table and posts a message; Update drains replies, finds
 * the call by that id, removes it and hands it the result or the error.
 */
using System;
using System.Collections.Generic;
using System.Net;
using GalsaNia.BW.Game.Core.Network;

namespace GalsaNia.BW.Game.Core.WebServices
{
    /// <summary>
    /// Hands calls to a MessageQueue, whose threads post them, and gives each reply back to its
    /// call in Update, on the caller's thread.
    /// </summary>
    public class JsonRpcMessageQueue
    {
        private MessageQueue _messageQueue = new MessageQueue();
        private Dictionary<int, AsyncCall> _pending = new Dictionary<int, AsyncCall>();
        private int _nextId = 1;

        public JsonRpcMessageQueue(Action<System.Collections.IEnumerator> startCoroutine)
        {
            _messageQueue.Init();
        }

        public void Call(AsyncCall call, string postData)
        {
            Send(call, null, postData);
        }

        public void CallJsonRpc(AsyncCall call, object[] parameters)
        {
            // The envelope is built with the current _nextId before Send increments it, so body
            // and reply match: with _nextId at 5, the body carries 5 and the call is filed under
            // 5.
            Send(call, call._method, JsonRpcCall.Call(_nextId, call._method, parameters));
        }

        public void Update()
        {
            while (_messageQueue.HasNewMessages())
            {
                ProtoMessage msg = _messageQueue.Receive();
                // A reply id not in the table makes the dictionary indexer throw; answered ids are
                // removed, so each call is handled once.
                AsyncCall call = _pending[msg.requestId];
                _pending.Remove(msg.requestId);
                if (msg.status == WebExceptionStatus.Success)
                    call.HandleResult(msg.result);
                else
                    call.HandleError(msg.error);
            }
        }

        private void Send(AsyncCall call, string method, string postData)
        {
            int id = _nextId++;
            _pending.Add(id, call);
            _messageQueue.Send(new ProtoMessage { url = call._url, method = method, postData = postData, requestId = id });
        }
    }
}
