using System;

namespace GalsaNia.BW.Game.Core.Dialogs
{
    public class DialogRepository
    {
        public Dialog GetDialog(string dialogName) { throw new NotImplementedException(); }
    }
}
