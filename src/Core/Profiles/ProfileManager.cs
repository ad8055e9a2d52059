using System;

namespace GalsaNia.BW.Game.Core.Profiles
{
    public class ProfileManager
    {
        public string ProfilesPath { get; set; }
        public PlayerProfile CurrentProfile { get; set; }

        public void LoadProfile() { throw new NotImplementedException(); }

        public void SaveProfile() { throw new NotImplementedException(); }
    }
}
