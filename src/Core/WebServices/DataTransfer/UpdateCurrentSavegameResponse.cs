/*
 * Response payload with a success flag that defaults to false.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class UpdateCurrentSavegameResponse
    {
        public bool success;
    }
}
