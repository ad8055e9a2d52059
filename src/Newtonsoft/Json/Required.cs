/*
 * How strictly a member must appear in JSON, and whether null is allowed.
 */
namespace Newtonsoft.Json
{
    public enum Required
    {
        Default = 0,
        AllowNull = 1,
        Always = 2
    }
}
