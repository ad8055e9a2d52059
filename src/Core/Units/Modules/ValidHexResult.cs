/*
 * Pairs whether a hex can be used with an InvalidHexReason describing the outcome.
 */
namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class ValidHexResult
    {
        public ValidHexResult(bool possible, InvalidHexReason reason)
        {
            Possible = possible;
            Reason = reason;
        }

        public bool Possible { get; set; }
        public InvalidHexReason Reason { get; set; }
    }
}
