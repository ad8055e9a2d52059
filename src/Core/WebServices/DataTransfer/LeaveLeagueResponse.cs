/*
 * Response payload with a boolean result and a league id; both properties are plain pass-throughs
 * to private backing fields.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
  public class LeaveLeagueResponse
  {
    #region Public

    public bool result
    {
      get
      {
        return _result;
      }
      set
      {
        _result = value;
      }
    }

    public int league_id
    {
      get
      {
        return _league_id;
      }
      set
      {
        _league_id = value;
      }
    }

    #endregion

    #region Private

    private bool _result;
    private int _league_id;

    #endregion
  }
}
