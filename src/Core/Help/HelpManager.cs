/*
 * Tracks the game's tutorial and help entries. It parses them from a tutorial XML file and keeps
 * the sets of entry IDs the player has unlocked and read, which Save and Load write to and read
 * from a serializer node. When the game processor starts, it deserializes and registers triggers
 * for the still-locked entries that carry trigger XML, and it unregisters them when the game
 * stops. Basic tutorial entries form a chain through PreviousID, with the current step held in
 * _lastBasicEntry and stored per map. Other entries are unlocked into the ID set and the profile
 * is saved. Named text messages are loaded from manifests and handed to listeners through
 * OnShowTextMessage.
 */
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.I18n;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Utils;
using System.Collections.Generic;
using System;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Help
{
	public class HelpManager : IMapLoader
	{
		public event TutorialEntryChangedHandler OnTutorialEntryUnlock;
		public event TutorialEntryChangedHandler OnBasicTutorialStep;
		public event TutorialEntryChangedHandler OnTutorialEntryRead;
		public event EventHandler<EventArgs> OnBasicTutorialEnd;
		public event EventHandler<EventArgs> OnTutorialReset;
		public event ShowTextMessageHandler OnShowTextMessage;

		public delegate void TutorialEntryChangedHandler(object sender, TutorialEntryChangedEventArgs e);
		public delegate void ShowTextMessageHandler(object sender, ShowTextMessageEventArgs e);

		/// <summary>
		/// Holds all three entry kinds in load order. Lookups by ID take the first match, so a
		/// later entry with a duplicate ID is never found.
		/// </summary>
		private List<TutorialEntry> _tutorialEntries;
		private HashSet<int> _unlockedTutorialEntries;
		/// <summary>
		/// Read IDs only count alongside unlocked ones: GetUnreadTutorialEntries yields entries
		/// that are unlocked but not in this set.
		/// </summary>
		private HashSet<int> _readTutorialEntries;
		private Dictionary<string, XmlHelper> _textMessages;
		private ResourceManager _resources;
		private Translator _translator;
		private GameInstance _game;
		/// <summary>
		/// The current step of the basic tutorial chain. While it is null, UnlockTutorialEntry
		/// accepts any basic entry whatever its PreviousID. It is reset on game start and stop and
		/// restored by LoadMap.
		/// </summary>
		private BasicTutorialEntry _lastBasicEntry;
		public bool ShowTutorial { get; set; }

		public HelpManager(ResourceManager resources, Translator translator, GameInstance game)
		{
			_game = game;
			// Subscribing here ties trigger registration to the processor's start and stop events
			// for the lifetime of this manager.
			game.Processor.GameStarted += new EventHandler<GameProcessorEventArgs>(Processor_GameStarted);
			game.Processor.GameStopped += new EventHandler<EventArgs>(Processor_GameStopped);
			
			_resources = resources;
			_translator = translator;
			_tutorialEntries = new List<TutorialEntry>();
			_readTutorialEntries = new HashSet<int>();
			_unlockedTutorialEntries = new HashSet<int>();
			_textMessages = new Dictionary<string, XmlHelper>();
			ShowTutorial = true;
		}

		private void Processor_GameStopped(object sender, EventArgs e)
		{
			// Clearing the step after removing triggers means a stopped game leaves no active
			// basic tutorial step behind.
			RemoveTriggers();
			_lastBasicEntry = null;
		}

		private void Processor_GameStarted(object sender, EventArgs e)
		{
			// Registers triggers only for entries still locked at this moment. Entries already
			// unlocked get none.
			AddTriggers(_game);
			_lastBasicEntry = null;
		}

		/// <summary>
		/// Loads the tutorial entries.
		/// </summary>
		/// <param name="file">File.</param>
		public void LoadTutorialEntries(string file)
		{
			var root = _resources.GetFileAsSerializer(file, "tutorial") as XmlHelper;

			// Load normal tutorials
			foreach(XmlHelper each in root.GetChildNodes("tutorialEntry"))
			{
				// A missing id attribute yields 0. Unlike basic entries, normal entries with ID 0
				// are still added.
				var id = each.GetAttribute<int>("id", 0);

				var help = each.GetChildNode("helpEntry") as XmlHelper;
				var helpEntryId = help.GetAttribute<int>("id", 0);
				// The whole helpEntry element, including its tag, is kept as XML text in Data.
				var helpData = help.OuterXml();

				// TriggerData stays null when there is no triggers element, and AddTriggers then
				// skips the entry.
				string unlockData = null;
				var unlock = each.GetChildNode("triggers") as XmlHelper;
				if(unlock != null)
				{
					unlockData = unlock.OuterXml();
				}

				var entry = new TutorialEntry {
					TutorialID = id,
					HelpID = helpEntryId,
					Data = helpData,
					TriggerData = unlockData
				};

				_tutorialEntries.Add(entry);
			}

			// Load basic tutorials
			foreach(XmlHelper each in root.GetChildNodes("basicTutorialEntry"))
			{
				var id = each.GetAttribute<int>("id", 0);
				// Basic entries without an ID, text or instruction are skipped silently rather
				// than reported.
				if(id == 0)
				{
					continue;
				}

				// A missing previousID gives 0.
				var previous = each.GetAttribute<int>("previousID", 0);

				var text = each.GetChildNode("text");
				if(text == null)
				{
					continue;
				}
				var textData = text.Text.Trim();

				var instruction = each.GetChildNode("instruction");
				if(instruction == null)
				{
					continue;
				}
				var instructionData = instruction.Text.Trim();

				var entry = new BasicTutorialEntry {
					TutorialID = id,
					Text = textData,
					Instruction = instructionData,
					PreviousID = previous
				};

				_tutorialEntries.Add(entry);
			}

			// Load help tutorials
			foreach(XmlHelper each in root.GetChildNodes("gameHelpEntry"))
			{
				var id = each.GetAttribute<int>("id", 0);

				var help = each.GetChildNode("helpEntry") as XmlHelper;
				var helpEntryId = help.GetAttribute<int>("id", 0);
				var helpData = help.OuterXml();

				// Game help entries never get trigger data, so they are only unlocked by an
				// explicit UnlockTutorialEntry call.
				var entry = new GameHelpEntry {
					TutorialID = id,
					HelpID = helpEntryId,
					Data = helpData,
					TriggerData = null
				};

				_tutorialEntries.Add(entry);
			}
		}

		public void LoadTextMessages(string streamingAssetsPath, string manifestFilename, bool recursive = true)
		{
			// Loads every .xml file listed in the manifest first. Then, when recursive, it loads
			// folder/manifest.xml for each listed folder, passing true again so the whole folder
			// tree is walked.
			var files = _resources.GetFilePathsFromManifest(streamingAssetsPath, manifestFilename, ".xml");

			foreach (var file in files)
			{
				loadTextMessagesFile(file);
			}

			if (recursive)
			{
				var folders = _resources.GetFolderPathsFromManifest(streamingAssetsPath, manifestFilename);

				foreach (var folder in folders)
				{
					// Recursively load from other folders
					LoadTextMessages(streamingAssetsPath, folder + "/manifest.xml", true);
				}
			}
		}

		private void loadTextMessagesFile(string file)
		{
			var root = _resources.GetFileAsSerializer(file, "textMessages") as XmlHelper;

			foreach (XmlHelper each in root.GetChildNodes("textMessage"))
			{
				// Messages without a name cannot be looked up, so they are ignored.
				if (!each.HasAttribute("name"))
				{
					continue;
				}

				var name = each.GetAttribute("name", "");
				// The first message loaded under a name wins, and later duplicates only log a
				// warning.
				if (_textMessages.ContainsKey(name))
				{
					Logger.Log("Text Message with name " + name + " already exists", LogLevel.Warning);
					continue;
				}

				_textMessages.Add(name, each);
			}
		}

		public void UnlockTutorialEntry(int id)
		{
			TutorialEntry returnEntry = _tutorialEntries.FirstOrDefault(entry => entry.TutorialID == id);
			// Unknown IDs are a no-op.
			if(returnEntry == null)
			{
				return;
			}

			var newBasicEntry = returnEntry as BasicTutorialEntry;
			if(newBasicEntry != null)
			{
				// Example: with the current step ID 3, an entry whose PreviousID is 3 becomes the
				// new step, while one with PreviousID 2 is ignored. Basic steps never enter
				// _unlockedTutorialEntries, so only SaveMap records their progress.
				if(_lastBasicEntry != null && newBasicEntry.PreviousID != _lastBasicEntry.TutorialID)
				{
					return;
				}

				_lastBasicEntry = newBasicEntry;
				if(OnBasicTutorialStep != null)
				{
					OnBasicTutorialStep(this, new TutorialEntryChangedEventArgs(newBasicEntry));
				}
				
			}
			else if(!_unlockedTutorialEntries.Contains(id))
			{
				_unlockedTutorialEntries.Add(id);
				GameApplication.Instance.Profiles.SaveProfile();
				
				if(OnTutorialEntryUnlock != null)
				{
					OnTutorialEntryUnlock(this, new TutorialEntryChangedEventArgs(returnEntry));
				}
			}
		}

		public void ShowTextMessage(string name)
		{
			if (String.IsNullOrEmpty(name))
				return;

			XmlHelper messageNode = null;

			// A name with no loaded message is shown as literal text. A fresh textMessage node is
			// built with the name as its text element and a fixed title attribute.
			if (!_textMessages.ContainsKey(name))
			{
				// Show one of our custom text messages
				var serializer = _resources.GetSerializer("textMessage");
				var textNode = serializer.CreateChildNode("text");
				textNode.Text = name;
				serializer.SetAttribute("title", "messaging_message");
				messageNode = serializer as XmlHelper;
			}
			else
			{
				messageNode = _textMessages[name];
			}

			// Stays null when the created serializer is not an XmlHelper, and nothing is shown
			// then.
			if (messageNode == null)
				return;

			if (OnShowTextMessage != null)
			{
				OnShowTextMessage(this, new ShowTextMessageEventArgs(messageNode));
			}
		}

		/// <summary>
		/// Adds the triggers.
		/// </summary>
		public void AddTriggers(GameInstance game)
		{
			// GetLockedTutorialEntries is evaluated lazily here, against the unlocked set as it
			// stands during this loop.
			foreach(var each in GetLockedTutorialEntries())
			{
				if(!string.IsNullOrEmpty(each.TriggerData))
				{
					Logger.Log("Adding triggers for Tutorial entry " + each.TutorialID + each.TriggerData, LogLevel.Log);
					var node = _resources.GetSerializerFromXml(each.TriggerData, "triggers");
					var triggers = game.Triggers.DeserializeTriggers(node);
					// The created triggers are stored on the entry so RemoveTriggers can
					// unregister them later.
					each.Triggers = triggers;

					foreach(var trigger in triggers)
					{
						trigger.RegisterWith(game);
					}
				}
			}
		}

		/// <summary>
		/// Removes the triggers.
		/// </summary>
		public void RemoveTriggers()
		{
			// Walks all entries, not just locked ones, because entries unlocked during play still
			// hold the triggers registered at game start.
			foreach(var each in GetTutorialEntries())
			{
				if(each.Triggers != null)
				{
					foreach (var trigger in each.Triggers)
					{
						trigger.UnregisterFrom();
					}

					each.Triggers = null;
				}
			}
		}

		/// <summary>
		/// Gets the tutorial entries.
		/// </summary>
		/// <value>The tutorial entries.</value>
		public IEnumerable<TutorialEntry> GetTutorialEntries()
		{
			return _tutorialEntries;
		}

		/// <summary>
		/// Gets the unlocked tutorial entries.
		/// </summary>
		/// <value>The unlocked tutorial entries.</value>
		public IEnumerable<TutorialEntry> GetUnlockedTutorialEntries()
		{
			// Lazy: the unlocked set is consulted as the caller enumerates, not when the method is
			// called.
			foreach(var each in _tutorialEntries)
			{
				if(_unlockedTutorialEntries.Contains(each.TutorialID))
				{
					yield return each;
				}
			}
		}

		/// <summary>
		/// Gets the locked tutorial entries.
		/// </summary>
		/// <value>The locked tutorial entries.</value>
		public IEnumerable<TutorialEntry> GetLockedTutorialEntries()
		{
			return _tutorialEntries.Where(each => !_unlockedTutorialEntries.Contains(each.TutorialID));
		}

		/// <summary>
		/// Gets the unread tutorial entries.
		/// </summary>
		/// <value>The unread tutorial entries.</value>
		public IEnumerable<TutorialEntry> GetUnreadTutorialEntries()
		{
			foreach (var each in _tutorialEntries)
			{
				if (_unlockedTutorialEntries.Contains(each.TutorialID) && !_readTutorialEntries.Contains(each.TutorialID))
				{
					yield return each;
				}
			}
		}

		/// <summary>
		/// Gets the tutorial by its tutorial ID.
		/// </summary>
		/// <returns>The tutorial entry by ID.</returns>
		/// <param name="id">Identifier.</param>
		public TutorialEntry GetTutorialEntryByID(int id)
		{
			// Returns null for an entry that exists but is locked, so MarkTutorialEntryAsRead
			// cannot mark locked entries as read.
			foreach(var each in _tutorialEntries)
			{
				if(each.TutorialID == id && _unlockedTutorialEntries.Contains(each.TutorialID))
				{
					return each;
				}
			}

			return null;
		}

		/// <summary>
		/// Save the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		public void Save(IGraphSerializer node)
		{
			node.SetAttribute("showTutorial", ShowTutorial);

			// Each ID is written as its own child node, the form Load reads back.
			foreach(var each in _unlockedTutorialEntries)
			{
				var id = each;
				var entryNode = node.CreateChildNode("unlockedTutorialEntry");
				entryNode.SetAttribute("id", id);
			}

			foreach (var each in _readTutorialEntries)
			{
				var id = each;
				var entryNode = node.CreateChildNode("readTutorialEntry");
				entryNode.SetAttribute("id", id);
			}
		}

		/// <summary>
		/// Load the specified node.
		/// </summary>
		/// <param name="node">Node.</param>
		public void Load(IGraphSerializer node)
		{
			// Only the unlocked set is cleared here. Read IDs are added to whatever the read set
			// already holds.
			_unlockedTutorialEntries.Clear();

			ShowTutorial = node.GetAttribute<bool>("showTutorial", true);

			foreach(var each in node.GetChildNodes("unlockedTutorialEntry"))
			{
				var id = each.GetAttribute<int>("id", 0);
				// ID 0 is skipped because it is the default for a missing attribute.
				if(id != 0)
					_unlockedTutorialEntries.Add(id);
			}

			foreach (var each in node.GetChildNodes("readTutorialEntry"))
			{
				var id = each.GetAttribute<int>("id", 0);
				if (id != 0)
					_readTutorialEntries.Add(id);
			}
		}

		#region IMapLoader
		
		public void LoadEntries(string path)
		{
			LoadTutorialEntries(path + "/tutorial.xml");
			Logger.Log("Help: " + _tutorialEntries.Count + " tutorial entries", LogLevel.Log);
		}

		public void LoadMap(IGraphSerializer element)
		{
			// A missing or zero entry attribute leaves _lastBasicEntry as it is. An ID naming a
			// non-basic entry yields null through the as-cast.
			int lastBasicEntryID = element.GetAttribute<int>("entry", 0);
			if (lastBasicEntryID != 0)
				_lastBasicEntry = _tutorialEntries.FirstOrDefault(entry => entry.TutorialID == lastBasicEntryID) as BasicTutorialEntry;

			// Raising the step event lets listeners show the restored step right after a map load.
			if(_lastBasicEntry != null && OnBasicTutorialStep != null)
			{
				OnBasicTutorialStep(this, new TutorialEntryChangedEventArgs(_lastBasicEntry));
			}
		}

		public void SaveMap(IGraphSerializer element)
		{
			// When no step is active nothing is written, so LoadMap later reads 0.
			if (_lastBasicEntry != null)
				element.SetAttribute("entry", _lastBasicEntry.TutorialID);
		}

		public void EndBasicTutorial()
		{
			// The end event fires only if a step was active, so a second call raises nothing.
			if (_lastBasicEntry != null)
			{
				_lastBasicEntry = null;
				if (OnBasicTutorialEnd != null)
				{
					OnBasicTutorialEnd(this, EventArgs.Empty);
				}
			}
		}

		#endregion /IMapLoader

		public void MarkTutorialEntryAsRead(int id)
		{
			var entry = GetTutorialEntryByID(id);
			if (entry == null)
				return;

			if (!_readTutorialEntries.Contains(id))
			{
				_readTutorialEntries.Add(id);
				GameApplication.Instance.Profiles.SaveProfile();

				if (OnTutorialEntryRead != null)
				{
					OnTutorialEntryRead(this, new TutorialEntryChangedEventArgs(entry));
				}
			}
		}

		public void ResetReadTutorials()
		{
			List<TutorialEntry> resetList = new List<TutorialEntry>(GetUnlockedTutorialEntries());			
			// Both sets are emptied, the profile is saved, and listeners are told to refresh
			// through OnTutorialReset.
			_unlockedTutorialEntries.Clear();
			_readTutorialEntries = new HashSet<int>();

			GameApplication.Instance.Profiles.SaveProfile();

			if(OnTutorialReset != null)
			{
				OnTutorialReset(this, EventArgs.Empty);
			}
		}
	}
}
