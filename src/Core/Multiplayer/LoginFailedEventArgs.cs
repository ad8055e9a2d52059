/*
 * Passes a failed login's integer error code to event handlers, fixed at construction.
 */
namespace GalsaNia.BW.Game.Core.Multiplayer
{
    public class LoginFailedEventArgs : System.EventArgs
    {
        public LoginFailedEventArgs(int errorCode)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
