/*
 * Client for the league web service: the constructor creates one typed call object per remote
 * method at the given url, and each public method sends its call through the base service's
 * CallJsonRpc. The call objects are public settable properties, so one swapped in before a send is
 * the one used. Parameters travel in two shapes: CreateLeague, GetMyLeagues and JoinLeague pass
 * bare values in order, while GetLeagueDetails and LeaveLeague wrap theirs in a request object.
 */
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;

namespace GalsaNia.BW.Game.Core.WebServices
{
    public class LeagueService : BaseService
    {
        public LeagueService(JsonRpcMessageQueue queue, string url) : base(queue, url)
        {
            getLeagues = new AsyncCall<GetLeaguesResponse>("getLeagues", url);
            getMyLeagues = new AsyncCall<GetMyLeaguesResponse>("getMyLeagues", url);
            leaveLeague = new AsyncCall<LeaveLeagueResponse>("leaveLeague", url);
            joinLeague = new AsyncCall<JoinLeagueResponse>("joinLeague", url);
            createLeague = new AsyncCall<CreateLeagueResponse>("createLeague", url);
            getLeagueDetails = new AsyncCall<GetLeagueDetailsResponse>("getLeagueDetails", url);
        }

        public AsyncCall<GetLeaguesResponse> getLeagues { get; set; }
        public AsyncCall<GetMyLeaguesResponse> getMyLeagues { get; set; }
        public AsyncCall<LeaveLeagueResponse> leaveLeague { get; set; }
        public AsyncCall<JoinLeagueResponse> joinLeague { get; set; }
        public AsyncCall<CreateLeagueResponse> createLeague { get; set; }
        public AsyncCall<GetLeagueDetailsResponse> getLeagueDetails { get; set; }

        public void CreateLeague(string name, string image, string password)
        {
            // Name, image and password go positionally, so their order here is the order sent.
            CallJsonRpc(createLeague, name, image, password);
        }

        public void GetLeagueDetails(int league_id)
        {
            CallJsonRpc(getLeagueDetails, new GetLeagueDetailsRequest { league_id = league_id });
        }

        public void GetLeagues()
        {
            // GetLeagues sends its call with no parameters at all.
            CallJsonRpc(getLeagues);
        }

        public void GetMyLeagues(int user_id)
        {
            CallJsonRpc(getMyLeagues, user_id);
        }

        public void JoinLeague(int user_id, int league_id, string password)
        {
            // User id, league id and password are passed positionally in this order.
            CallJsonRpc(joinLeague, user_id, league_id, password);
        }

        public void LeaveLeague(int user_id, int league_id)
        {
            CallJsonRpc(leaveLeague, new LeaveLeagueRequest { user_id = user_id, league_id = league_id });
        }
    }
}
