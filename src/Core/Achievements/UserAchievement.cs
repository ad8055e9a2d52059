/*
 * Plain data holder with three public integer id fields and no behaviour.
 */
namespace GalsaNia.BW.Game.Core.Achievements
{
    public class UserAchievement
    {
        public int id;
        public int achievement_id;
        public int user_id;
    }
}
