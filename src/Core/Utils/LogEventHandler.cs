/*
 * Signature for handlers of log events, given the sender and LogEventArgs.
 */
namespace GalsaNia.BW.Game.Core.Utils
{
    public delegate void LogEventHandler(object sender, LogEventArgs e);
}
