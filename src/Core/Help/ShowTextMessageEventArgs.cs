using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Help
{
    public class ShowTextMessageEventArgs : System.EventArgs
    {
        public ShowTextMessageEventArgs(XmlHelper messageNode) { throw new NotImplementedException(); }
    }
}
