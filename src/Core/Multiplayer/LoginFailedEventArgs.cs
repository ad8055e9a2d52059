using System;

namespace GalsaNia.BW.Game.Core.Multiplayer
{
    public class LoginFailedEventArgs : System.EventArgs
    {
        public LoginFailedEventArgs(int errorCode) { }
    }
}
