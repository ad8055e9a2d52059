namespace GalsaNia.BW.Game.Core.Chat
{
    public class ChatMessage
    {
        public ChatMessage(string sender, string message, string target) { }
    }
}
