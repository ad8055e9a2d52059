/*
 * Turns a NetworkClient into a line-based chat connection. Connect wires up the client's
 * callbacks, QueueMessage writes terminated lines under a lock, and received chunks are buffered
 * until whole lines can be passed to MessageReceived. Connection changes map to Connected,
 * Disconnected or ConnectionFailed, depending on whether the link was ever open. Close detaches
 * the callbacks before closing, so a closed connection raises no further events.
 */
using System;
using System.Net;
using System.Text;
using GalsaNia.BW.Game.Core.Network;

namespace GalsaNia.BW.Game.Core.Chat
{
    /// <summary>
    /// Carries IRC lines over a NetworkClient: outgoing lines get a CRLF, incoming data is split
    /// on CRLF. The events are raised on the socket's callback threads.
    /// </summary>
    public class GalsaNiaServerConnection
    {
        public event ConnectedHandler Connected;
        public event ConnectionFailedHandler ConnectionFailed;
        public event DisconnectedHandler Disconnected;
        public event MessageReceivedHandler MessageReceived;

        private NetworkClient _client;
        /// <summary>
        /// True between a successful connect and the next drop or Close. It tells a lost link apart
        /// from an attempt that never succeeded.
        /// </summary>
        private bool _open;
        private StringBuilder _received = new StringBuilder();
        private readonly object _writeLock = new object();

        public void Connect(string host, int port)
        {
            _client = new NetworkClient();
            _client.OnConnectionChanged += _client_OnConnectionChanged;
            _client.OnDataReceived += _client_OnDataReceived;
            // IPAddress.Parse accepts only a numeric address and throws FormatException for a host
            // name.
            _client.Connect(IPAddress.Parse(host), port);
        }

        public void Close()
        {
            if (_client == null)
                return;
            _client.OnConnectionChanged -= _client_OnConnectionChanged;
            _client.OnDataReceived -= _client_OnDataReceived;
            _client.Close();
            _client = null;
            _open = false;
        }

        public void QueueMessage(string message)
        {
            lock (_writeLock)
            {
                if (_client != null && _client.Connected)
                    _client.Write(message + GalsaNiaIrcProtocol.IRC_LINE_TERMINATOR);
            }
        }

        private void _client_OnConnectionChanged(object sender, EventArgs e)
        {
            // Events from a client that Close has already dropped, or from an earlier client, are
            // ignored.
            if (_client == null || _client != sender)
                return;
            if (_client.Connected)
            {
                _open = true;
                if (Connected != null)
                    Connected();
            }
            else if (_open)
            {
                _open = false;
                if (Disconnected != null)
                    Disconnected();
            }
            else if (ConnectionFailed != null)
                ConnectionFailed();
        }

        private void _client_OnDataReceived(object sender, DataEventArgs e)
        {
            _received.Append(e.Data);
            string data = _received.ToString();
            int end;
            // For example, a buffer holding "a\r\nb" raises "a" and keeps "b" until a later chunk
            // supplies its terminator.
            while ((end = data.IndexOf(GalsaNiaIrcProtocol.IRC_LINE_TERMINATOR, StringComparison.Ordinal)) >= 0)
            {
                string line = data.Substring(0, end);
                data = data.Substring(end + GalsaNiaIrcProtocol.IRC_LINE_TERMINATOR.Length);
                GalsaNia.BW.Game.Core.Utils.Logger.Log("IRC < " + line, GalsaNia.BW.Game.Core.Utils.LogLevel.Trace);
                // Empty lines are logged but not raised.
                if (line.Length > 0 && MessageReceived != null)
                    MessageReceived(line);
            }
            _received.Length = 0;
            _received.Append(data);
        }
    }
}
