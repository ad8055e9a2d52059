/*
 * Request payload naming a user and a league as two integer properties; each property simply
 * stores and returns its private backing field.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
  public class LeaveLeagueRequest
  {
    #region Public

    public int user_id
    {
      get
      {
        return _user_id;
      }
      set
      {
        _user_id = value;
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

    private int _user_id;
    private int _league_id;

    #endregion
  }
}
