/*
 * Event arguments that carry the tutorial entry that changed; the entry is set once, in the
 * constructor.
 */
namespace GalsaNia.BW.Game.Core.Help
{
    public class TutorialEntryChangedEventArgs : System.EventArgs
    {
        public TutorialEntryChangedEventArgs(TutorialEntry entry)
        {
            Entry = entry;
        }

        public TutorialEntry Entry { get; private set; }
    }
}
