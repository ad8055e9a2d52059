/*
 * Error codes a JSON-RPC web service returns for login, client version and map data failures.
 */
namespace GalsaNia.BW.Game.Core.WebServices
{
    public enum JsonRpcErrorCodes
    {
        LOGIN_FAILED = 100,
        WRONG_CLIENT_VERSION = 101,
        INVALID_MAP_DATA = 102
    }
}
