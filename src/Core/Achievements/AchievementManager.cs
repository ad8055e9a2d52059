using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Achievements
{
    public class AchievementManager
    {
        public Dictionary<int, UserAchievement> userAchievements { get; set; }

        public void IncreaseStat(int v) { throw new NotImplementedException(); }

        public void init(int userId) { throw new NotImplementedException(); }

        public void SetAchievement(int v) { throw new NotImplementedException(); }
    }
}
