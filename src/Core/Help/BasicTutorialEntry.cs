/*
 * A tutorial entry with a text, an instruction and a previous entry id.
 */
namespace GalsaNia.BW.Game.Core.Help
{
    public class BasicTutorialEntry : TutorialEntry
    {
        public string Text { get; set; }
        public string Instruction { get; set; }
        public int PreviousID { get; set; }
    }
}
