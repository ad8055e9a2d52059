using System;

namespace GalsaNia.BW.Game.Core.Help
{
    public class TutorialEntryChangedEventArgs : System.EventArgs
    {
        public TutorialEntryChangedEventArgs(TutorialEntry entry) { }
    }
}
