/*
 * Reply holding one message bundle in a public field, not a property.
 */
using GalsaNia.BW.Game.Core.Messaging;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetMessageResponse
    {
        public MessageBundle message;
    }
}
