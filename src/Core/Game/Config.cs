using System;
using System.IO;

namespace GalsaNia.BW.Game.Core.Game
{
    public class Config
    {
        public static string AppName {
            get { return "BattleWorldsKronos"; }
        }

        /// <summary>
        /// Path for user data, may be created if it does not exist yet.
        /// The return value may be platform dependent.
        /// </summary>
        public virtual string UserDataPath {
            get {
                // Personal folder plus the app name; on desktop platforms this is the user's
                // documents-like folder.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), AppName);
            }
        }

        public virtual string AppLocalDataPath {
            get {
                // On Unix, ApplicationData is used with a lower-cased app name, giving a
                // conventional hidden config folder name; other platforms use
                // LocalApplicationData.
                if (Environment.OSVersion.Platform == PlatformID.Unix)
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), AppName.ToLower());
                else
                    return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), AppName);
            }
        }

    }
}
