/*
 * Reply to a delete request, holding only a success flag.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class SetDeletedResponse
    {
        public bool result;
    }
}
