/*
 * Forwards league requests to the remote LeagueService and receives their results through
 * onComplete and onError events. The constructor subscribes the handlers, so responses only reach
 * this manager once it has been constructed. Each public method starts a call, and the matching
 * *_onComplete method is the handler for its response. The onError handler is shared by several
 * calls and logs the error.
 */
using GalsaNia.BW.Game.Core.WebServices;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.League
{
    public class LeagueManager
    {
        private RemoteServices _web;
        private GameApplication _app;

        public LeagueManager(GameApplication gameApp)
        {
            _app = gameApp;
            _web = gameApp.Web;
            // Each constructed manager adds its own handlers to the shared service events, so two
            // managers would both receive every response.
            _web.LeagueService.getLeagues.onComplete += getLeagues_onComplete;
            _web.LeagueService.getLeagues.onError += onError;

            _web.LeagueService.getMyLeagues.onComplete += getMyLeagues_onComplete;
            _web.LeagueService.getMyLeagues.onError += onError;

            _web.LeagueService.leaveLeague.onComplete += leaveLeague_onComplete;
            _web.LeagueService.leaveLeague.onError += onError;

            _web.LeagueService.joinLeague.onComplete += joinLeague_onComplete;

            _web.LeagueService.createLeague.onComplete += createLeague_onComplete;
            _web.LeagueService.createLeague.onError += onError;

        }


        /// <summary>
        /// The league list comes back through getLeagues_onComplete, not as a return value.
        /// </summary>
        public void GetLeagues()
        {
            _web.LeagueService.GetLeagues();
        }

        void getLeagues_onComplete(GetLeaguesResponse response)
        {

        }

        /// <summary>
        /// The user id is passed through unchanged; the response goes to getMyLeagues_onComplete.
        /// </summary>
        public void GetMyLeagues(int user_id)
        {
            _web.LeagueService.GetMyLeagues(user_id);
        }

        void getMyLeagues_onComplete(GetMyLeaguesResponse response)
        {

        }

        public void LeaveLeague(int user_id, int league_id)
        {
            _web.LeagueService.LeaveLeague(user_id, league_id);
        }

        void leaveLeague_onComplete(LeaveLeagueResponse response)
        {

        }

        /// <summary>
        /// The password is forwarded as given; the outcome arrives in joinLeague_onComplete.
        /// </summary>
        public void JoinLeague(int user_id, int league_id, string password)
        {
            _web.LeagueService.JoinLeague(user_id, league_id, password);
        }

        void joinLeague_onComplete(JoinLeagueResponse response)
        {
        }

        public void CreateLeague(string name, string image, string password)
        {
            _web.LeagueService.CreateLeague(name, image, password);
        }

        void createLeague_onComplete(CreateLeagueResponse response)
        {

        }

        /// <summary>
        /// Failures of getLeagues, getMyLeagues, leaveLeague and createLeague all end here and are
        /// only logged, so callers get no other signal.
        /// </summary>
        void onError(JsonRpcError error)
        {
            Logger.Log(error);
        }

        #region Call-Methods

        /// <summary>
        /// Only starts the detail request for the given league id.
        /// </summary>
        public void GetLeagueDetails(int league_id)
        {
            _web.LeagueService.GetLeagueDetails(league_id);
        }

        void getLeagueDetails_onComplete(GetLeagueDetailsResponse response)
        {

        }
        #endregion
    }
}
