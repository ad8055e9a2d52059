/*
 * Builds and wires the whole application in one constructor. It registers manifest loaders that
 * fill the shared ManifestData, creates the game instance from that data, and then creates the
 * managers that depend on the game, the resources, the translator and each other. Initialize makes
 * an application the running one, logs how many templates were loaded and raises
 * OnGameInitialized. Update advances the per-frame services in a fixed order.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Grounds;
using GalsaNia.BW.Game.Core.I18n;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Upgrades;
using GalsaNia.BW.Game.Core.Units.Weapons;

namespace GalsaNia.BW.Game.Core
{
    /// <summary>
    /// The running application: the resources and templates, the one game instance, and the
    /// managers around it (maps, campaigns, profiles, help, online services, input, settings).
    /// </summary>
    public class GameApplication
    {
        /// <summary>
        /// The same manifest object is given to the manifest loaders and to the game instance; the
        /// loaders write into its collections.
        /// </summary>
        private readonly ManifestData _manifest = new ManifestData();

        public GameApplication(Func<System.Collections.IEnumerator, UnityEngine.Coroutine> startCoroutine)
        {
            // Instance is set before anything else is built. GameInstance's help section also
            // requires Game (set below) and HelpManager (set later) to be assigned.
            Instance = this;
            Resources = new FileResourceManager(new GalsaNia.BW.Game.Unity.Resources.WWWResourceManager());
            // Each loader is registered under a key and writes into one collection of _manifest.
            Resources.AddManifestLoader("hexset", new GroundLoader(_manifest.GroundDefs, _manifest.StreetDefs));
            Resources.AddManifestLoader("units", new UnitTemplateLoader(_manifest.UnitTemplates));
            Resources.AddManifestLoader("upgrades", new UnitUpgradeTemplateLoader(_manifest.UnitUpgradeTemplates));
            Resources.AddManifestLoader("mapobjects", new GalsaNia.BW.Game.Core.MapObjects.MapObjectTemplateLoader(_manifest.MapObjectTemplates));
            Resources.AddManifestLoader("resolutiontable", new ResolutionTableLoader(_manifest.CombatTable));

            // The game is created before the managers that take it or its parts: save games, help
            // and input.
            Game = new GalsaNia.BW.Game.Core.Game.GameInstance(_manifest);
            Components = new GalsaNia.BW.Game.Core.Components.ComponentRegistry();
            Settings = new Game.SettingsManager();
            I18n = new Translator();
            // The remote services get a way to start coroutines on the engine through the function
            // passed in.
            Web = new GalsaNia.BW.Game.Core.WebServices.RemoteServices(routine => startCoroutine(routine));
            SaveGameManager = new GalsaNia.BW.Game.Core.Gamestate.SaveGameManager(Resources, Game);
            MapRepository = new GalsaNia.BW.Game.Core.Maps.MapRepository(Resources, Web.MapService);
            // The game's map texts are added as a translation provider before the map repository.
            I18n.AddTranslationProvider(Game.Translations);
            I18n.AddTranslationProvider(MapRepository);
            CampaignManager = new GalsaNia.BW.Game.Core.Maps.CampaignManager(Resources);
            Profiles = new GalsaNia.BW.Game.Core.Profiles.ProfileManager(Resources);
            Community = new CommunityManager();
            HelpManager = new GalsaNia.BW.Game.Core.Help.HelpManager(Resources, I18n, Game);
            // Input works on the game's processor and order dispatcher, starting in the default
            // mode over the game map.
            Input = new GalsaNia.BW.Game.Core.Input.InputManager(Game.Processor, Game.OrderDispatcher,
                new GalsaNia.BW.Game.Core.Input.Touch.DefaultInputMode(Game.Map));
            Editor = new GalsaNia.BW.Game.Editor();
            SteamManager = new GalsaNia.BW.Game.SteamAPI.SteamManager();
            InventoryManager = new GalsaNia.BW.Game.Core.Profiles.InventoryManager();
            News = new GalsaNia.BW.Game.Core.News.NewsManager();
            // These last managers take the whole application, so they are created after all the
            // others.
            HighScoreManager = new GalsaNia.BW.Game.Core.Maps.HighScoreManager(this);
            Multiplayer = new GalsaNia.BW.Game.Core.Multiplayer.MultiplayerGameManager(this);
            Chat = new GalsaNia.BW.Game.Core.Chat.ChatConnection(this);
            Achievements = new GalsaNia.BW.Game.Core.Achievements.AchievementManager();
            Notification = new GalsaNia.BW.Game.Core.Notifications.NotificationManager(this);
            LeagueManager = new GalsaNia.BW.Game.Core.League.LeagueManager(this);
        }

        public static GameApplication Instance { get; set; }
        public static string Version { get; set; }
        public static bool FullVersionActivated { get; set; }
        public static bool TrainContentActive { get; set; }
        public static Action<GameApplication> OnGameInitialized { get; set; }
        public GalsaNia.BW.Game.Core.Game.GameInstance Game { get; set; }
        public GalsaNia.BW.Game.Core.Maps.CampaignManager CampaignManager { get; set; }
        public GalsaNia.BW.Game.Core.WebServices.RemoteServices Web { get; set; }
        public GalsaNia.BW.Game.Core.Multiplayer.MultiplayerGameManager Multiplayer { get; set; }
        public GalsaNia.BW.Game.Core.Chat.ChatConnection Chat { get; set; }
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
        public GalsaNia.BW.Game.Core.League.LeagueManager LeagueManager { get; set; }

        // The loaded manifests are in place: the application becomes the running one.
        public static GameApplication Initialize(GameApplication app)
        {
            // Makes the given application current, even if another one was constructed after it.
            Instance = app;
            GalsaNia.BW.Game.Core.Utils.Logger.Log("Loaded " + app._manifest.GroundDefs.Keys.Count() + " grounds, "
                + app._manifest.UnitTemplates.Keys.Count() + " unit templates, "
                + app._manifest.MapObjectTemplates.Keys.Count() + " map object templates, "
                + app._manifest.UnitUpgradeTemplates.Keys.Count() + " upgrades", GalsaNia.BW.Game.Core.Utils.LogLevel.Log);
            // The callback runs once per Initialize call; with no subscriber, nothing is raised.
            if (OnGameInitialized != null)
                OnGameInitialized(app);
            return app;
        }

        public void Update(float deltaTime)
        {
            // Multiplayer updates before the dispatcher runs this frame's orders, and the AI runs
            // after dispatch.
            Components.Update(deltaTime);
            Web.Update();
            Multiplayer.Update(deltaTime);
            Game.OrderDispatcher.Dispatch(deltaTime);
            Game.Ai.Update();
            MapRepository.Update();
            SteamManager.Update();
        }

        public enum ApplicationMode { Debug, Release }
    }
}
