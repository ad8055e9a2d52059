/*
 * Map rating payload: map id, rating, revision and free-text comment.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
  public class SubmitMapRatingRequest
  {
    public int id;
    public int rating;
    public int revision;
    public string comment;
  }
}
