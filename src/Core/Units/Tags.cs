/*
 * Shared string constants for unit tags, so code compares against one spelling for states like
 * hidden, flying, afloat or mine.
 */
namespace GalsaNia.BW.Game.Core.Units
{
    public static class Tags
    {
        public const string CONTESTED = "contested";
        public const string HIDDEN = "hidden";
        public const string FLYING = "flying";
        public const string FACILITY = "facility";
        public const string AFLOAT = "afloat";
        public const string AMPHIBIOUS = "amphibious";
        public const string MINELAYER = "minelayer";
        public const string MINE = "mine";
        public const string REPLACEABLE = "replaceable";
    }
}
