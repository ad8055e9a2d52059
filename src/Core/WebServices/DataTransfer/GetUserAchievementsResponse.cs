/*
 * Reply with a user's achievements and stats as two arrays in public fields.
 */
using GalsaNia.BW.Game.Core.Achievements;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class GetUserAchievementsResponse
    {
        public UserAchievement[] achievements;
        public UserStat[] stats;
    }
}
