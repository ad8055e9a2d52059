/*
 * Whether members are serialized unless opted out, or only when opted in.
 */
namespace Newtonsoft.Json
{
    public enum MemberSerialization
    {
        OptOut = 0,
        OptIn = 1
    }
}
