using System;
using GalsaNia.BW.Game.Core.Network;

namespace GalsaNia.BW.Game.Core.WebServices
{
    public class LeagueService : BaseService
    {
        public LeagueService(JsonRpcMessageQueue queue, string url) : base(queue, url) { }

        public AsyncCall<DataTransfer.GetLeaguesResponse> getLeagues { get; set; }
        public AsyncCall<DataTransfer.GetMyLeaguesResponse> getMyLeagues { get; set; }
        public AsyncCall<DataTransfer.LeaveLeagueResponse> leaveLeague { get; set; }
        public AsyncCall<DataTransfer.JoinLeagueResponse> joinLeague { get; set; }
        public AsyncCall<DataTransfer.CreateLeagueResponse> createLeague { get; set; }

        public void CreateLeague(string name, string image, string password) { throw new NotImplementedException(); }

        public void GetLeagueDetails(int league_id) { throw new NotImplementedException(); }

        public void GetLeagues() { throw new NotImplementedException(); }

        public void GetMyLeagues(int user_id) { throw new NotImplementedException(); }

        public void JoinLeague(int user_id, int league_id, string password) { throw new NotImplementedException(); }

        public void LeaveLeague(int user_id, int league_id) { throw new NotImplementedException(); }
    }
}
