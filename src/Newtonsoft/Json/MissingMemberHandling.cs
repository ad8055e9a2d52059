/*
 * Whether unknown JSON members are ignored or raise an error.
 */
namespace Newtonsoft.Json
{
    public enum MissingMemberHandling
    {
        Ignore = 0,
        Error = 1
    }
}
