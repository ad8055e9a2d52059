/*
 * Boots the game inside Unity and connects it to the engine's frame loop. The first Update finds
 * the shared static GameApplication unset and runs Init. Init loads resource manifests, language
 * files, maps, campaigns, help and the version text, then calls GameApplication.Initialize,
 * attaches a GameStateHandler and pushes settings to the Unity-side components. After that, each
 * Update passes the frame's delta time to the application and watches the tactical render
 * component for on/off switches. Event handlers send core log messages to the Unity console,
 * compare state hashes of dequeued orders, restart unit input on selection and clear the asset
 * bundle cache when the voice language changes.
 */
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Input.Touch;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Unity;
using GalsaNia.BW.Game.Unity.Components;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Logger = GalsaNia.BW.Game.Core.Utils.Logger;


namespace GalsaNia.BW.Game
{
		[AddComponentMenu("GalsaNia/Starter")]
		public class Starter : MonoBehaviour
		{
				/// <summary>
				/// When set, Init and every Update log the components that are still pending
				/// initialization.
				/// </summary>
				public bool Verbose = false;

				public bool MonitorSyncState = false;
				public TextAsset             mapFile             = null;

				public TextAsset groundsFile    = null;
				public TextAsset mapObjectFile  = null;
				public List<TextAsset>   unitFiles       = new List<TextAsset>();
				// The loading backdrop image to be used
				public Texture loadingBackground;
				// The loading progress bar image to be used
				public Texture loadingProgressBar;
				// The loading progress bar backdrop image to be used
				public Texture loadingProgressBarBackground;
				// The loading tip backdrop image to be used
				public Texture TipBackground;
				/// <summary>
				/// Private and read only by Init; when true the application starts in Debug mode
				/// even outside the editor.
				/// </summary>
				private bool forceDebugMode = false;
				private TacticalRenderComponent _tacticalRenderComponent;
				private bool                    _wasTacticalMap;
				/// <summary>
				/// Static, so it is shared by all Starter instances; it stays null until the first
				/// Update runs Init, and Awake uses it to decide whether this instance is kept.
				/// </summary>
				private static GameApplication _app;
				/// <summary>
				/// Captured in Init; Logger_LoggingMessage compares the current thread against it
				/// so the frame number is read only on this thread.
				/// </summary>
				private Thread _mainThread;

				public Thread MainThread{get { return _mainThread; }}
				/// <summary>
				/// Before Init has run, the component survives scene loads and keeps running in the
				/// background at a 60 fps target; once _app exists, any further Starter that awakes
				/// removes itself, so one instance drives the application.
				/// </summary>
				public void Awake()
				{
					if (_app == null)
					{
						DontDestroyOnLoad(this);
						Application.runInBackground = true;
						Application.targetFrameRate = 60;
						Application.backgroundLoadingPriority = UnityEngine.ThreadPriority.Low;

					}
					else
					{
						Destroy(this);
					}
				}


				public void Start ()
				{
				}

				private void Init() {


					_mainThread = Thread.CurrentThread;
					var timeLog = new TimeLog();

						// Subscribed before the application is built, so messages logged while
						// loading already reach the Unity console.
						Logger.LoggingMessage += Logger_LoggingMessage;

					// The application is handed a delegate that runs its coroutines on this
					// MonoBehaviour.
					_app = new GameApplication(coroutine => StartCoroutine(coroutine));

					// Debug mode is chosen when the command line holds -debug, when running in the
					// editor, or when forceDebugMode is set; otherwise Release.
					var arguments = Environment.GetCommandLineArgs();
					if (arguments != null && Environment.GetCommandLineArgs().Contains("-debug")
						|| Application.isEditor
						|| forceDebugMode)
					{
						_app.Mode = GameApplication.ApplicationMode.Debug;
					}
					else
					{
						_app.Mode = GameApplication.ApplicationMode.Release;
					}
					Debug.Log("AppMode: " + _app.Mode);
					timeLog.Log("#GS# GameApp!");
					_app.Game.Units.OnUnitSelected += UnitManager_OnUnitSelected;
				 
					
					// Ground, map object and upgrade manifests are loaded first, then every file
					// listed in Units/manifest.xml is loaded as a manifest too.
					_app.Resources.LoadManifestXml(_app.Resources.GetFileContents(
						Path.Combine(Application.streamingAssetsPath, "Grounds/grounds.xml")));
					_app.Resources.LoadManifestXml(_app.Resources.GetFileContents(
						Path.Combine(Application.streamingAssetsPath, "Grounds/mapobjects.xml")));
					_app.Resources.LoadManifestXml(_app.Resources.GetFileContents(
						Path.Combine(Application.streamingAssetsPath, "Grounds/upgrades.xml")));

					var unitManifests = _app.Resources.GetFilePathsFromManifest(Application.streamingAssetsPath, Application.streamingAssetsPath+"/Units/manifest.xml", ".*");
					foreach (var manifestPath in unitManifests)
					{
					   _app.Resources.LoadManifestXml(_app.Resources.GetFileContents(manifestPath));
					}
					
					timeLog.Log("#GS# Manifestes!");
					
					_app.SaveGameManager.SaveGamePath = Application.persistentDataPath + "/Savegames";
					_app.I18n.LanguagePath = Application.streamingAssetsPath + "/Lang";
					_app.I18n.StreamingAssetsPath = Application.streamingAssetsPath;
					// Started with the operating system language name from
					// Application.systemLanguage, for example "German".
					_app.I18n.Init(Application.systemLanguage.ToString());
					_app.I18n.OnVoiceLanguageChanged += Translator_OnVoiceLanguageChanged;
					
					timeLog.Log("#GS# I18N!");
					timeLog.Log("#GS# I18N!");


					// Official maps and challenge maps come from separate folders and get
					// different classifications.
					_app.MapRepository.LoadMaps(Application.streamingAssetsPath, Application.streamingAssetsPath + "/Maps", MapClassification.Official);
					_app.MapRepository.LoadMaps(Application.streamingAssetsPath, Application.streamingAssetsPath + "/Challenge", MapClassification.OfficialChallenge);

					timeLog.Log("#GS# Maps!");

					_app.CampaignManager.LoadCampaigns(Application.streamingAssetsPath, Application.streamingAssetsPath+"/Campaigns/manifest.xml", true);

					timeLog.Log("#GS# Campaigns!");
					timeLog.Log("#GS# Campaigns!");


					_app.Profiles.ProfilesPath = Application.persistentDataPath + "/Profiles";

					timeLog.Log("#GS# Profiles!");
					_app.Community.countAvatarImages(Application.streamingAssetsPath);

					_app.HelpManager.LoadEntries(Application.streamingAssetsPath + "/Help");
					_app.HelpManager.LoadTextMessages(Application.streamingAssetsPath, Application.streamingAssetsPath + "/Help/TextMessages/manifest.xml", true);
					timeLog.Log("#GS# HelpManager!");

					// set version
					var textAsset = Resources.Load<TextAsset>("version");
					// Read before Initialize; if no "version" text asset exists in Resources,
					// textAsset is null and this line throws.
					GameApplication.Version = textAsset.ToString();
					Debug.Log("Version: " + GameApplication.Version);

					// Initialize returns the instance to use from here on, so _app is reassigned
					// and the later hooks and the state handler bind to that object.
					_app = GameApplication.Initialize(_app);

					//set order hash asserts
					_app.Game.OrderDispatcher.OnOrderDispatched += OrderDispatcher_OnOrderDispatched;
					// Hooked after Initialize; every dequeued order is then checked against, or
					// stamped with, the local state hash.
					_app.Game.OrderDispatcher.OnOrderDequeued += OrderDispatcher_OnOrderDequeued;
					timeLog.Log("#GS# GameApp!");

					if (Verbose)
					{
						foreach (var component in _app.Components.Pending)
						{
							Debug.Log("Registered " + component.GetType());
						}
					}

					// Loaded only after ProfilesPath was set above.
					_app.Profiles.LoadProfile(); //Autoload Profile
					timeLog.Log("#GS# Profiles!");

					// Start the GameStateHandler
					var stateHandler = gameObject.AddComponent<GameStateHandler>();
					// The state handler lives on this persistent GameObject and receives the
					// loading screen textures assigned in the inspector.
					stateHandler.SetApplication(_app);
					stateHandler.Background = loadingBackground;
					stateHandler.ProgressBarBack = loadingProgressBarBackground;
					stateHandler.TipBackground = TipBackground;
					stateHandler.ProgressBar = loadingProgressBar;
					_app.StateHandler = stateHandler;
					timeLog.Log("StateHandler: " + _app.StateHandler);
					timeLog.Log("#GS# GameStateHandler!");

					// Settings go out last, once the application and its settings object are
					// initialized.
					InitSettings();
					timeLog.Log("#GS# InitSettings!");
}

				/// <summary>
				/// Hands the shared settings object to the static InitSettings of each Unity-side
				/// component type.
				/// </summary>
				private void InitSettings()
				{
						RenderSettingsComponent.InitSettings(_app.Settings);
						StatsComponent.InitSettings(_app.Settings);
						HotKeyMap.InitSettings(_app.Settings);
						CutsceneComponent.InitSettings(_app.Settings);

						SoundManagerComponent.InitSettings(_app.Settings);
						UnitController.InitSettings(_app.Settings);
				}

				private void Logger_LoggingMessage(object sender, LogEventArgs e)
				{
						// Messages that already start with a tag such as "[Net] ..." keep their
						// text; others get the frame number as prefix, but only on the main
						// thread, so "hello" at frame 120 becomes "[120] hello". A leading "["
						// with no "]" after index 0 counts as untagged.
						bool hasTag = e.message != null && e.message.StartsWith("[");
						string logwithframeindex;
						if ((!hasTag || (e.message.IndexOf (']') < 1)) && Thread.CurrentThread == this.MainThread) { 
								logwithframeindex = "[" + Time.frameCount + "] ";
						} else {
								logwithframeindex = string.Empty;
						}

						// Trace and Log both go to Debug.Log; a level outside these four cases
						// writes nothing.
						switch (e.level)
						{
								case LogLevel.Trace:
								case LogLevel.Log:
										Debug.Log(logwithframeindex + e.message);
										break;
								case LogLevel.Warning:
										Debug.LogWarning(logwithframeindex + e.message);
										break;
								case LogLevel.Error:
										Debug.LogError(logwithframeindex + e.message);
										break;
						}
				}

				/// <summary>
				/// A hash of 0 means the order carries none yet, so the local hash is stored into
				/// it; a nonzero hash is compared with the local one, and a mismatch is logged as
				/// an error because the game states have diverged.
				/// </summary>
				private void OrderDispatcher_OnOrderDequeued(object sender, OrderEventArgs e)
				{
						var myHash = _app.Game.GetStateHash();
						if (e.Order.Hash != 0)
						{
								var hisHash = e.Order.Hash;

								var message = string.Format("my: {0} his: {1} order: {2}", myHash, hisHash, e.Order.Id);
								if (hisHash == myHash)
								{
										Logger.Log(message + " StateHash matches!", LogLevel.Trace);
								}
								else
								{
										Logger.Log(message + " StateHash does NOT match! Game is async! ", LogLevel.Error);
								}
						}
						else
						{
								var message = string.Format("my: {0} order: {1}", myHash, e.Order.Id);
								Logger.Log(message, LogLevel.Trace);
								e.Order.Hash = myHash;
						}
				}

				private void OrderDispatcher_OnOrderDispatched(object sender, OrderEventArgs e){}

				public void Update ()
				{
						// Init runs here on the first frame, not in Awake or Start.
						if (_app == null) {
								this.Init ();
						}

			
						// Searched for each frame until the component exists.
						if (!_tacticalRenderComponent)
						{
								_tacticalRenderComponent = _app.Components.Find<TacticalRenderComponent>();
						}

						// XOR is true only when IsActive differs from the value seen last frame,
						// so input restarts once per switch, not every frame.
						if (_tacticalRenderComponent && (_wasTacticalMap ^ _tacticalRenderComponent.IsActive))
						{
								OnTacticalMapChanged();
								_wasTacticalMap = _tacticalRenderComponent.IsActive;
						}

						_app.Update(Time.deltaTime);

						if (Verbose)
						{
								foreach (var component in _app.Components.Pending)
								{
										Debug.LogWarning("GameComponent still awaiting initialization: " + component.GetType());
								}
						}
						// Debug mode only: holding P and T together stops render components other
						// than the terrain one, and the tactical render component, from updating.
						if (_app.Mode == GameApplication.ApplicationMode.Debug)
						{
								if (Input.GetKey(KeyCode.P) && Input.GetKey(KeyCode.T))
								{
										foreach (var gameComponent in _app.Components.Initialized)
										{
												if (gameComponent is RenderComponent && !(gameComponent is TerrainRenderComponent))
												{
														(gameComponent as RenderComponent).Priority = GameComponent.UpdatePriority.Never;
												}
												else
												{
														if (gameComponent is TacticalRenderComponent)
														{
																(gameComponent as TacticalRenderComponent).Priority = GameComponent.UpdatePriority.Never;
														}
										}
								}
						}
						}
				}

				private void UnitManager_OnUnitSelected(object sender, UnitEventArgs e)
				{
						StartInputMode(e.Unit);
				}

				private void Translator_OnVoiceLanguageChanged(object sender, EventArgs e)
				{
						// Clears Unity's asset bundle cache when the voice language changes and
						// logs whether Caching.CleanCache succeeded.
						Logger.Log("Cleaning asset bundle cache", LogLevel.Log);
						bool result = Caching.CleanCache();
						Logger.Log("cleaning successfull: " + result, LogLevel.Log);
				}

				/// <summary>
				/// A null unit ends input. A unit of the current player's team, when that player is
				/// human and the tactical map is off, gets MoveUnitInputMode; any other unit gets
				/// UnitInputMode.
				/// </summary>
				private void StartInputMode(Unit unit)
				{
						if (unit != null)
						{
								if (_app.Game.Processor.CurrentPlayer.Team == unit.Team && _app.Game.Processor.CurrentPlayer.PlayerType == PlayerType.Human && !_tacticalRenderComponent.IsActive)
								{
										_app.Input.startInputMode(new MoveUnitInputMode(unit, _app.Game.Units, _app.Game.Map));
								}
								else
								{
										_app.Input.startInputMode(new UnitInputMode(unit, _app.Game.Units, _app.Game.Map));
								}
						}
						else
						{
								_app.Input.StopInputMode();
						}
				}

				private void OnTacticalMapChanged()
				{
						// Restart unit input:
						StartInputMode(_app.Game.Units.SelectedUnit);
				}
		}
}
