using System.IO;

namespace GalsaNia.BW.Game.Core.Model
{
    /// <summary>
    /// Knows how many avatar images of each layer ship with the game; an avatar id above a count
    /// falls back to image 1 (OnlineUser.getAvatarIdArray).
    /// </summary>
    public class CommunityManager
    {
        public int backgroundImageCount { get; set; }
        public int motiveImageCount { get; set; }
        public int foregroundImageCount { get; set; }

        public void countAvatarImages(string streamingAssetsPath)
        {
            backgroundImageCount = countImages(streamingAssetsPath + "/Avatars/Background");
            motiveImageCount = countImages(streamingAssetsPath + "/Avatars/Motive");
            foregroundImageCount = countImages(streamingAssetsPath + "/Avatars/Foreground");
        }

        /// <summary>
        /// The avatar layers are the same for every user, so a login changes nothing here.
        /// </summary>
        public void init(OnlineUser currentUser)
        {
        }

        private static int countImages(string path)
        {
            return Directory.Exists(path) ? Directory.GetFiles(path, "*.png").Length : 0;
        }
    }
}
