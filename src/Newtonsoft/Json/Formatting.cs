/*
 * Whether JSON output is written compact or indented.
 */
namespace Newtonsoft.Json
{
    public enum Formatting
    {
        None = 0,
        Indented = 1
    }
}
