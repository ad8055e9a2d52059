/*
 * Reply to sending a message, holding only a success flag.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class SendMessageResponse
    {
        public bool result;
    }
}
