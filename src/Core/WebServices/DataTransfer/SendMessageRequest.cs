/*
 * Request to send a message: a user id, the receiver's name, the message text and a lastMessage
 * number.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class SendMessageRequest
    {
        public int userId { get; set; }
        public string receiverName { get; set; }
        public string message { get; set; }
        public int lastMessage { get; set; }
    }
}
