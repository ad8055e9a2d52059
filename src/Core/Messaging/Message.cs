namespace GalsaNia.BW.Game.Core.Messaging
{
    public class Message
    {
    }
}
