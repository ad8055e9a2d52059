/*
 * Response payload with one boolean result field, false by default.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
  public class SubmitMapRatingResponse
  {
    public bool result;
  }
}
