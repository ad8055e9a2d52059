/*
 * Response payload with a single success flag, false unless set.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class LogOrdersResponse
    {
        public bool success;
    }
}
