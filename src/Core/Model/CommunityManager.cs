using System;

namespace GalsaNia.BW.Game.Core.Model
{
    public class CommunityManager
    {
        public int backgroundImageCount { get; set; }
        public int motiveImageCount { get; set; }
        public int foregroundImageCount { get; set; }

        public void countAvatarImages(string streamingAssetsPath) { throw new NotImplementedException(); }

        public void init(OnlineUser currentUser) { throw new NotImplementedException(); }
    }
}
