using System;
using GalsaNia.BW.Game.Core.Actions;

namespace GalsaNia.BW.Game.Core.Dialogs
{
    public class DialogManager
    {
        public Dialog CurrentDialog { get; set; }
        public DialogRepository Repository { get; set; }

        public void StartDialog(string dialogName) { throw new NotImplementedException(); }
    }
}
