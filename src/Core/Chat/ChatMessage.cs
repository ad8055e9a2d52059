/*
 * Holds one chat line as sender, text and target, set once in the constructor and read-only
 * afterwards.
 */
namespace GalsaNia.BW.Game.Core.Chat
{
    public class ChatMessage
    {
        public ChatMessage(string sender, string message, string target)
        {
            Sender = sender;
            Message = message;
            Target = target;
        }

        public string Sender { get; private set; }
        public string Message { get; private set; }
        public string Target { get; private set; }
    }
}
