namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class ValidHexResult
    {
        public ValidHexResult(bool v, InvalidHexReason notReachable) { }

        public bool Possible { get; set; }
    }
}
