/*
 * Reports the line and position in JSON text, when that information exists.
 */
namespace Newtonsoft.Json
{
    public interface IJsonLineInfo
    {
        bool HasLineInfo();

        int LineNumber { get; }
        int LinePosition { get; }
    }
}
