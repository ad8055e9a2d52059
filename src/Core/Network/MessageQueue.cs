/*
 * Sends messages over HTTP on background threads and hands the replies back to a polling caller.
 * Send queues a message and sets a signal. Each writer thread started by Init waits on that
 * signal, takes one message and posts it. It then puts the same message object, now holding its
 * result or error, into the incoming queue. The caller polls HasNewMessages and then calls
 * Receive, and Reset interrupts the writers so they end.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Network
{
	public class MessageQueue
	{
		/// <summary>
		/// Static, so all instances and threads share one cookie store; Init creates it only when
		/// none exists yet.
		/// </summary>
		public static CookieContainer cookieContainer;

		private Queue<ProtoMessage> incoming = new Queue<ProtoMessage>();
		private AutoResetEvent _OutgoingPendingSignal = new AutoResetEvent(false);
		private Queue<ProtoMessage> outgoing = new Queue<ProtoMessage>();
		private List<Thread> writeThreads = null;
		
		private static RemoteCertificateValidationCallback certificateValidationCallback;
		
		/// <summary>
		/// Logs at error level and also echoes to the console, tagged with the calling thread's id.
		/// </summary>
		public virtual void Log(string logMessage)
		{
			Logger.Log(logMessage, LogLevel.Error);
			Console.WriteLine("MessageQueue logs(" + Thread.CurrentThread.ManagedThreadId + "): " + logMessage);
		}
		
		
		public void Init()
		{
			if (cookieContainer == null)
				cookieContainer = new CookieContainer();

			// Three connections per host, matching the three writer threads spawned below.
			ServicePointManager.DefaultConnectionLimit = 3;

			// Accepts a server certificate only when the SSL check reported no policy errors.
			ServicePointManager.ServerCertificateValidationCallback += (s,
			                                                            ce,
			                                                            ca,
			                                                            p) => p == SslPolicyErrors.None;
			SpawnThreads(this, 3);
		}
		
		private static void SpawnThreads(MessageQueue context, int count)
		{
			context.writeThreads = new List<Thread>();
			for (int i = 0; i < count; i++)
			{
				var thread = new Thread(WriteOperation)
				{
					IsBackground = true
				};
				thread.Start(context);
				context.writeThreads.Add(thread);
			}
		}
		
		/// <summary>
		/// Body of each writer thread; it loops until interrupted. A message whose post succeeds,
		/// or fails with a WebException or IOException, is put back into incoming with its outcome.
		/// </summary>
		private static void WriteOperation(object param)
		{
			var context = (MessageQueue)param;

			while (true)
			{
				ProtoMessage msg;
				try { msg = context.ProcessOutgoing(); }
				catch (ThreadInterruptedException) { return; }
				// Null means another writer already took the queued message.
				if (msg == null) continue;
				try
				{
					var result = WebRequestinJson(msg.url, msg.method, msg.postData);
					context.ProcessIncoming(msg, result);

				}
				catch (WebException webex)
				{
					// GetResponse also throws for error HTTP statuses; closing the attached
					// response frees its connection.
					if (webex.Response != null) webex.Response.Close();
					context.ProcessIncomingError(msg, webex.Message, webex.Status);
				}
				catch (IOException e)
				{
					context.ProcessIncomingError(msg, e.Message, WebExceptionStatus.SendFailure);
				}
				catch (ThreadInterruptedException) { return; }
			}

		}
		
		
		

		/// <summary>
		/// Always uses POST. A non-null method sends a JSON body and names the method in the
		/// X-JSON-RPC header, and a null method sends form data. Returns the whole response body,
		/// and failures reach WriteOperation as exceptions.
		/// </summary>
		private static string WebRequestinJson(string url, string method,
		                                       string postData)
		{
			string result = string.Empty;

			HttpWebRequest httpWebRequest = WebRequest.Create(url) as HttpWebRequest;
			if (httpWebRequest != null)
			{
				httpWebRequest.Method = "POST";
				// Sends the body at once instead of waiting for a 100 Continue reply.
				httpWebRequest.ServicePoint.Expect100Continue = false;
				httpWebRequest.Timeout = 20000;
				httpWebRequest.CookieContainer = cookieContainer;
				if (method != null)
				{
					httpWebRequest.ContentType = "application/json; charset=utf-8";
					httpWebRequest.Headers["X-JSON-RPC"] = method;
				}
				else
				{
					httpWebRequest.ContentType = "application/x-www-form-urlencoded; charset=utf-8";
				}
				using (var swJSONPayload = new StreamWriter(httpWebRequest.GetRequestStream()))
				{
					swJSONPayload.Write(postData);
				}
			}

			var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
			#region *** Receive data

			try
			{
				Stream responseStream = httpResponse.GetResponseStream();
				StreamReader streamReader = new StreamReader(responseStream);

				result = streamReader.ReadToEnd();
				httpResponse.Close();
				responseStream.Close();
			}
			finally
			{
				if (httpResponse != null) ((IDisposable)httpResponse).Dispose();
			}
			#endregion

			return result;
		}

		/// <summary>
		/// NOTICE: Called by "writeThread"
		/// Wait for outgoing message pending signal
		/// </summary>
		private ProtoMessage ProcessOutgoing()
		{
			ProtoMessage msg = null;

			// Wait till some messages are placed into outgoing queue
			_OutgoingPendingSignal.WaitOne();
			// Setting an already set event does not count, so three quick Sends may wake only one
			// writer. Setting it again after each dequeue passes the wake-up on until the queue is
			// empty.
			lock (outgoing)
			{
				// Another writer thread may have taken the message this one was woken for.
				if (outgoing.Count == 0) return null;
				msg = outgoing.Dequeue();

				// If there are more messages in
				// outgoing queue then set the signal
				// else reset the signal
				if (outgoing.Count > 0) _OutgoingPendingSignal.Set();
				else _OutgoingPendingSignal.Reset();
			}

			return msg;
		}

		/// <summary>
		/// Called by "WriteOperation" after successfully sending and receiving
		/// a message through the WebRequest.
		/// Adds (queue) an incoming message to the incoming queue with status OK.
		/// </summary>
		private void ProcessIncoming(ProtoMessage msg, string result)
		{
			lock (incoming)
			{
				// The request object itself is reused as the reply.
				msg.result = result;
				msg.status = WebExceptionStatus.Success;
				incoming.Enqueue(msg);
			}
		}

		/// <summary>
		/// Called by "WriteOperation" after unsucessfully sending and receiving a message
		/// through the WebRequest.
		/// Adds (queue) an incoming message to the incoming queue with status ERROR.
		/// </summary>
		private void ProcessIncomingError(ProtoMessage msg, string error,
		                                  WebExceptionStatus webExceptionStatus)
		{
			lock (incoming)
			{
				msg.error = error;
				msg.status = webExceptionStatus;
				incoming.Enqueue(msg);
			}
		}

		public bool HasNewMessages()
		{
			lock (incoming)
			{
				return incoming.Count > 0;
			}
		}


		/// <summary>
		/// Dequeue throws InvalidOperationException on an empty queue, so check HasNewMessages
		/// first.
		/// </summary>
		public ProtoMessage Receive()
		{
			lock (incoming)
			{
				return incoming.Dequeue();
			}
		}


		public void Send(ProtoMessage msg)
		{

			lock (outgoing)
			{
				UnityEngine.Debug.Log("Sending request to " + msg.url);
				outgoing.Enqueue(msg);
				_OutgoingPendingSignal.Set();
			}

		}
		
		/// <summary>
		/// Each writer gets ThreadInterruptedException when it next blocks, and WriteOperation
		/// catches it and returns.
		/// </summary>
		public void Reset()
		{
			if (writeThreads != null)
			{
				lock (writeThreads)
				{
					foreach (var thread in writeThreads)
					{
						if (thread != null) { thread.Interrupt(); }
					}

					writeThreads = null;
				}
			}
		}

	}
}
