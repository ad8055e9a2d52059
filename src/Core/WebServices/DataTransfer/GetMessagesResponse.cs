/*
 * Reply holding message bundles as an array in a public field.
 */
using GalsaNia.BW.Game.Core.Messaging;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetMessagesResponse
    {
        public MessageBundle[] messages;
    }
}
