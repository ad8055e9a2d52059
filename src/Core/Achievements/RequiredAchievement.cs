/*
 * Plain data record holding ids, an achievement_id and a users_value flag.
 */
namespace GalsaNia.BW.Game.Core.Achievements
{
    public class RequiredAchievement
    {
        public int id;
        public int parent_id;
        public int achievement_id;
        public bool users_value;
    }
}
