/*
 * Base record for tutorial and help entries: two ids, data and trigger data strings, and a
 * sequence of triggers.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Help
{
    public class TutorialEntry
    {
        public int TutorialID { get; set; }
        public int HelpID { get; set; }
        public string Data { get; set; }
        public string TriggerData { get; set; }
        public IEnumerable<Triggers.Trigger> Triggers { get; set; }
    }
}
