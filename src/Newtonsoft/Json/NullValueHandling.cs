/*
 * Whether null values are included or ignored in JSON.
 */
namespace Newtonsoft.Json
{
    public enum NullValueHandling
    {
        Include = 0,
        Ignore = 1
    }
}
