/*
 * A plain record that links user_id and msg_id with read, discarded and deleted flags.
 */
namespace GalsaNia.BW.Game.Core.Messaging {
    public class MessageInfo {
        public int id;
        public int user_id;
        public int msg_id;
        public bool read;
        public bool discarded;
        public bool deleted;
    }
}
