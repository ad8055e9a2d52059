namespace GalsaNia.BW.Game.Core.Messaging
{
    /// <summary>
    /// A message between two users, by their names.
    /// </summary>
    public class Message
    {
        public int id;
        public string sender;
        public string receiver;
        public string message;
    }
}
