/*
 * Client for the achievement web service: the constructor builds one typed call object per remote
 * method, all at the same url, and each public method sends its call through the base service's
 * CallJsonRpc. The public fields expose these call objects. Only SetAchievement wraps its id in a
 * request object; GetUserAchievements and IncreaseStat send the bare integer.
 */
using GalsaNia.BW.Game.Core.Achievements;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;

namespace GalsaNia.BW.Game.Core.WebServices
{
    public class AchievementService : BaseService
    {
        public AsyncCall<GetUserAchievementsResponse> getUserAchievements;
        public AsyncCall<SetAchievementResponse> setAchievement;
        public AsyncCall<UserStat> increaseStat;

        public AchievementService(JsonRpcMessageQueue queue, string url) : base(queue, url)
        {
            getUserAchievements = new AsyncCall<GetUserAchievementsResponse>("getUserAchievements", url);
            setAchievement = new AsyncCall<SetAchievementResponse>("setAchievement", url);
            increaseStat = new AsyncCall<UserStat>("increaseStat", url);
        }

        public void GetUserAchievements(int userId)
        {
            CallJsonRpc(getUserAchievements, userId);
        }

        public void SetAchievement(int achievementId)
        {
            CallJsonRpc(setAchievement, new SetAchievementRequest { achievementId = achievementId });
        }

        public void IncreaseStat(int statId)
        {
            CallJsonRpc(increaseStat, statId);
        }
    }
}
