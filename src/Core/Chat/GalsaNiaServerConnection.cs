using System;

namespace GalsaNia.BW.Game.Core.Chat
{
    public class GalsaNiaServerConnection
    {
        public Action<string> MessageReceived { get; set; }
        public Action Connected { get; set; }
        public Action ConnectionFailed { get; set; }
        public Action Disconnected { get; set; }

        public void Close() { throw new NotImplementedException(); }

        public void Connect(string v1, int v2) { throw new NotImplementedException(); }

        public void QueueMessage(string message) { throw new NotImplementedException(); }
    }
}
