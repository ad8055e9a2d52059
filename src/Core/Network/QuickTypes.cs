/*
 * Call objects that describe a remote request by method name and url and turn the response text
 * handed to them into typed events. AsyncCall<T> reads a JSON-RPC style envelope and raises
 * onError or onComplete. PlainAsyncCall<T> parses the whole body as T and raises only onComplete
 * from a result. AsyncCallStub<T> lets callers raise the same two events directly.
 */
using GalsaNia.BW.Game.Core.WebServices;

namespace GalsaNia.BW.Game.Core.Network {
    public class AsyncCall
    {
        public string _method;
        public string _url;

        public virtual void HandleResult(string resultText)
        {
        }

        public virtual void HandleError(string errorText)
        {
        }
    }

	public class AsyncCall<T> : AsyncCall {
		public delegate void AsyncCallComplete(T response);
		public event AsyncCallComplete onComplete
		{
			add { onCompleteInvoker += value; }
			remove { onCompleteInvoker -= value; }
		}
		private AsyncCallComplete onCompleteInvoker;

		public delegate void AsyncCallError(JsonRpcError error);
		public event AsyncCallError onError
		{
			add { onErrorInvoker += value; }
			remove { onErrorInvoker -= value; }
		}
		private AsyncCallError onErrorInvoker;

        public AsyncCall(string method, string url)
        {
            _method = method;
            _url = url;
        }

        /// <summary>
        /// Error text becomes a JsonRpcError whose message is that text, so listeners get one error
        /// shape.
        /// </summary>
        public override void HandleError(string errorText)
        {
            FireError(new JsonRpcError {message = errorText});
        }

	    protected void FireError(JsonRpcError error) {
			if (onErrorInvoker != null) {
				onErrorInvoker(error);
			}	
		}

		protected void FireResult(T result) {
			if (onCompleteInvoker != null) {
				onCompleteInvoker(result);
			}
		}

		public override void HandleResult(string resultText) {
            UnityEngine.Debug.Log("response:" + resultText);
            JsonRpcResponse<T> res = Newtonsoft.Json.JsonConvert.DeserializeObject<JsonRpcResponse<T>>(resultText);

            // A set error wins; otherwise result is passed on as parsed, which is T's default when
            // the field is absent.
            if (res.error != null)
            {
				FireError(res.error);
				
			} else {
				FireResult(res.result);
				
			}
		}
	}

    public class PlainAsyncCall<T> : AsyncCall<T>
    {
        public PlainAsyncCall(string url)
            : base(null, url)
        {
        }

        public override void HandleResult(string resultText)
        {
            Utils.Logger.Log(resultText, Utils.LogLevel.Log);

            UnityEngine.Debug.Log("response:" + resultText);
            // No envelope or error check: the body must be T itself, and a parse failure throws
            // instead of raising onError.
            T res = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(resultText);
            FireResult(res);    
        }
    }

	public class AsyncCallStub<T> {
		public event 	AsyncCall<T>.AsyncCallComplete onComplete;
		
		public event 	AsyncCall<T>.AsyncCallError onError;
		
		private 		string _method;
		private 		string _url;

		public AsyncCallStub(string method, string url) {			
			_method = method;
			_url = url;						
		}

		public void FireError(JsonRpcError error) {
			if (onError != null) {
				onError(error);
			}	
		}
		
		public void FireResult(T result) {
			if (onComplete != null) {
				onComplete(result);
			}
		}
	}
}
