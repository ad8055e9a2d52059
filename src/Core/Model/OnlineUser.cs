/*
 * Holds a user's profile fields as plain strings and numbers, and turns avatar_id into three image
 * indexes that are checked against the community's image counts.
 */
using System;

namespace GalsaNia.BW.Game.Core.Model
{
    public class OnlineUser
    {
        public string name;
        public int userId;

        public string avatar_id;
        public string registered;
        public string last_login;
        public string realname;
        public string hometown;
        public string languages;

        /// <summary>
        /// Expects three ";"-separated integers, for example "2;5;3" → [2, 5, 3]. Any failure, such
        /// as null, fewer than three tokens or a non-number, resets all three to 1. Extra tokens
        /// are ignored.
        /// </summary>
        public int[] getAvatarIdArray()
        {
            const string separator = ";";
            CommunityManager community = GameApplication.Instance.Community;
            int[] avatarIds = { 1, 1, 1 };
            try
            {
                string[] tokens = avatar_id.Split(separator[0]);
                avatarIds[0] = Int32.Parse(tokens[0]);
                avatarIds[1] = Int32.Parse(tokens[1]);
                avatarIds[2] = Int32.Parse(tokens[2]);
            }
            catch (Exception)
            {
                avatarIds[0] = 1;
                avatarIds[1] = 1;
                avatarIds[2] = 1;
            }
            // Each index above its image count (background, motive or foreground) is set to 1 on
            // its own, so "9;2;1" with 4 backgrounds gives [1, 2, 1].
            if (avatarIds[0] > community.backgroundImageCount) avatarIds[0] = 1;
            if (avatarIds[1] > community.motiveImageCount) avatarIds[1] = 1;
            if (avatarIds[2] > community.foregroundImageCount) avatarIds[2] = 1;

            return avatarIds;
        }
    }
}
