using System;
using GalsaNia.BW.Game.Core.I18n;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core
{
    public class GameApplication
    {
        public GameApplication(Func<System.Collections.IEnumerator, UnityEngine.Coroutine> startCoroutine) { throw new NotImplementedException(); }

        public static GameApplication Instance { get; set; }
        public static string Version { get; set; }
        public static bool FullVersionActivated { get; set; }
        public static bool TrainContentActive { get; set; }
        public static Action<GameApplication> OnGameInitialized { get; set; }
        public GalsaNia.BW.Game.Core.Game.GameInstance Game { get; set; }
        public GalsaNia.BW.Game.Core.Maps.CampaignManager CampaignManager { get; set; }
        public GalsaNia.BW.Game.Core.WebServices.RemoteServices Web { get; set; }
        public GalsaNia.BW.Game.Core.Multiplayer.MultiplayerGameManager Multiplayer { get; set; }
        public GalsaNia.BW.Game.Core.Components.ComponentRegistry Components { get; set; }
        public Translator I18n { get; set; }
        public IApplicationStateHandler StateHandler { get; set; }
        public GalsaNia.BW.Game.SteamAPI.SteamManager SteamManager { get; set; }
        public ApplicationMode Mode { get; set; }
        public GalsaNia.BW.Game.Core.Resources.ResourceManager Resources { get; set; }
        public GalsaNia.BW.Game.Core.Gamestate.SaveGameManager SaveGameManager { get; set; }
        public GalsaNia.BW.Game.Core.Maps.MapRepository MapRepository { get; set; }
        public GalsaNia.BW.Game.Core.Profiles.ProfileManager Profiles { get; set; }
        public GalsaNia.BW.Game.Core.Model.CommunityManager Community { get; set; }
        public GalsaNia.BW.Game.Core.Help.HelpManager HelpManager { get; set; }
        public Game.SettingsManager Settings { get; set; }
        public GalsaNia.BW.Game.Core.Input.InputManager Input { get; set; }
        public GalsaNia.BW.Game.Editor Editor { get; set; }
        public GalsaNia.BW.Game.Core.Profiles.InventoryManager InventoryManager { get; set; }
        public GalsaNia.BW.Game.Core.News.NewsManager News { get; set; }
        public GalsaNia.BW.Game.Core.Maps.HighScoreManager HighScoreManager { get; set; }
        public GalsaNia.BW.Game.Core.Achievements.AchievementManager Achievements { get; set; }
        public GalsaNia.BW.Game.Core.Notifications.NotificationManager Notification { get; set; }

        public static GameApplication Initialize(GameApplication app) { throw new NotImplementedException(); }

        public void Update(float deltaTime) { throw new NotImplementedException(); }

        public enum ApplicationMode { Debug, Release }
    }
}
