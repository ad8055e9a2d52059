/*
 * Event arguments that carry an error message, fixed at construction in a readonly field.
 */
using System;

namespace GalsaNia.BW.Game.Core.Multiplayer {
    public class OnlineGameErrorEventArgs : EventArgs {
        public readonly string ErrorMessage;

        public OnlineGameErrorEventArgs(string errormessage) {
            ErrorMessage = errormessage;
        }
    }
}
