/*
 * Holds one chat user's name in a public field that callers fill in after construction.
 */
namespace GalsaNia.BW.Game.Core.Chat
{
    public class IrcUser
    {
        public string name;

        public IrcUser()
        {
        }
    }
}
