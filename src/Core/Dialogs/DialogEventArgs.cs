/*
 * Event arguments that carry the dialog a raised event refers to.
 */
using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Dialogs
{
    public class DialogEventArgs : EventArgs
    {
        public readonly Dialog dialog;

        public DialogEventArgs(Dialog dialog)
        {
            this.dialog = dialog;
        }
    }
}
