using GalsaNia.BW.Game.Core.Game;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Game
{
    public class UnityConfig : Config
    {
        /// <summary>
        /// Path for user data, may be created if it does not exist yet.
        /// The return value may be platform dependent.
        /// </summary>
        public override string UserDataPath {
            get {
                // Both paths map to Unity's persistent data path, so user data and local app data
                // share one folder here.
                return Application.persistentDataPath;
            }
        }
        public override string AppLocalDataPath { 
            get {
                return Application.persistentDataPath;
            }
        }
    }
}
