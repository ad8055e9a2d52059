/*
 * Request to update a profile: the user id plus avatar id, real name, languages and hometown, all
 * as strings.
 */
namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class UpdateProfileRequest
    {
        public int userId { get; set; }
        public string avatar_id { get; set; }
        public string realname { get; set; }
        public string languages { get; set; }
        public string hometown { get; set; }
    }
}
