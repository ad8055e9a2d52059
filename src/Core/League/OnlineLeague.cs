/*
 * Holds one online league's fields as public data, with no behaviour or checks.
 */
namespace GalsaNia.BW.Game.Core.League
{
    public class OnlineLeague
    {
        public int id;
        public string name;
        public string password;
        public string image;
        public int playerCount;
        public string owner;
        public double average_skill;
    }
}
