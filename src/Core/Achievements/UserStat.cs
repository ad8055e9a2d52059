/*
 * Plain data record holding one integer stat value along with its ids.
 */
namespace GalsaNia.BW.Game.Core.Achievements
{
    public class UserStat
    {
        public int id;
        public int stat_id;
        public int user_id;
        public int value;

        public UserStat()
        {
        }
    }
}
