/*
 * Pairs a message with its info in one public holder.
 */
namespace GalsaNia.BW.Game.Core.Messaging
{
	public class MessageBundle
	{
		public Message message;
		public MessageInfo info;
	}
}
