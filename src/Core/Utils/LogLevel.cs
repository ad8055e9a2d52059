namespace GalsaNia.BW.Game.Core.Utils
{
    /// <summary>
    /// Ordered by severity, so levels can be compared numerically when filtering.
    /// </summary>
    public enum LogLevel
    {
        Trace = 0,
        Log = 1,
        Warning = 2,
        Error = 3,
        Debug = 4  // a developer message: dropped in release mode like Log
    }
}
