using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class CutsceneComponent : GameComponent
    {
        /// <summary>
        /// Cutscenes play unless the player switches them off.
        /// </summary>
        public static void InitSettings(SettingsManager settings)
        {
            settings.InitBool("PlayCutscenes", "Game", true);
        }
    }
}
