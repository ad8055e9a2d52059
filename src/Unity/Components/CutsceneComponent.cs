using System;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class CutsceneComponent : GameComponent
    {
        public static void InitSettings(Core.Game.SettingsManager settings) { throw new NotImplementedException(); }
    }
}
