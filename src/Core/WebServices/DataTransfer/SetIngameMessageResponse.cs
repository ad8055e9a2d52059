/*
 * Plain data object holding the single boolean result of the matching request.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class SetIngameMessageResponse
    {
        public bool result;
    }
}
