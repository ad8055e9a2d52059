/*
 * Pairs a message string with a sound string; both start null and are stored as given, unchecked.
 */
namespace GalsaNia.BW.Game.Core.Notifications {
    public class Notification {
        string _message;
        string _sound;
        
        public string Message {
            get { return _message; }
            set { _message = value; }
        }

        public string Sound {
            get { return _sound; }
            set { _sound = value; }
        }
    }
}
