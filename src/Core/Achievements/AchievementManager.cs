using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.WebServices;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;

namespace GalsaNia.BW.Game.Core.Achievements
{
    /// <summary>
    /// Holds the signed-in user's achievements and stats, keyed by achievement and stat id, and
    /// reports new ones to the achievement service.
    /// </summary>
    public class AchievementManager
    {
        private AchievementService _service;
        private int _userId;

        public Dictionary<int, UserAchievement> userAchievements { get; set; }
        public Dictionary<int, UserStat> userStats { get; set; }

        public AchievementManager()
        {
            userAchievements = new Dictionary<int, UserAchievement>();
            userStats = new Dictionary<int, UserStat>();
            _service = GameApplication.Instance.Web.AchievementService;
            _service.getUserAchievements.onComplete += getUserAchievements_onComplete;
            _service.getUserAchievements.onError += onError;
            _service.setAchievement.onError += onError;
            _service.increaseStat.onComplete += increaseStat_onComplete;
            _service.increaseStat.onError += onError;
        }

        public void init(int userId)
        {
            _userId = userId;
            userAchievements.Clear();
            userStats.Clear();
            _service.GetUserAchievements(userId);
        }

        /// <summary>
        /// Kept at once, so the same game does not unlock it twice while the call is on its way.
        /// Only a signed-in user's (init) achievements and stats go to the service.
        /// </summary>
        public void SetAchievement(int v)
        {
            userAchievements[v] = new UserAchievement { achievement_id = v, user_id = _userId };
            if (_userId != 0)
                _service.SetAchievement(v);
        }

        public void IncreaseStat(int v)
        {
            if (_userId != 0)
                _service.IncreaseStat(v);
        }

        private void getUserAchievements_onComplete(GetUserAchievementsResponse response)
        {
            foreach (UserAchievement achievement in response.achievements)
                userAchievements[achievement.achievement_id] = achievement;
            foreach (UserStat stat in response.stats)
                userStats[stat.stat_id] = stat;
        }

        private void increaseStat_onComplete(UserStat stat)
        {
            userStats[stat.stat_id] = stat;
        }

        private void onError(JsonRpcError error)
        {
            Logger.Log(error);
        }
    }
}
