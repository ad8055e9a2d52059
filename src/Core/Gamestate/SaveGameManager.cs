/*
 * Writes and reads game-state files with the ".bwg" extension under SaveGamePath. Each create
 * method first builds a descriptor with a target filename. SaveSavegame then serializes the map
 * state and metadata into a "savegame" node and writes it to that file. Loading goes through
 * loadSavegameDescriptor, which reads the same attributes back; FillDescriptor is shared by both
 * paths to attach the state node and the players. Autosaves rotate over a fixed number of slots,
 * and the starting slot is chosen once from which files exist and their timestamps. Replay wraps a
 * node holding a start state and an ordered chain of serialized orders.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;

using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Orders;

namespace GalsaNia.BW.Game.Core.Gamestate
{
	public class SaveGameManager
	{
		public string SaveGamePath { get; set; }

		private ResourceManager _resourceManager;
		private GameInstance _game;

		private string _saveGameFileExtension = ".bwg";

		/// <summary>
		/// _currentAutosave is the next slot to write, kept in 0.._maxAutosaves-1;
		/// _autoSaveInitialized makes the slot probe run once per manager.
		/// </summary>
		private int _maxAutosaves = 2;
		private int _currentAutosave = 0;
		private bool _autoSaveInitialized = false;

		public SaveGameManager(ResourceManager resourceManager, GameInstance game)
		{
			_resourceManager = resourceManager;
			_game = game;
		}

		/// <summary>
		/// Uses the same internal/&lt;name&gt;.bwg layout as CreateInternalSavegame and returns
		/// null if the file is absent; unlike GetSavegames, read errors are not caught here.
		/// </summary>
		public SaveGameDescriptor GetInternalSavegame(string filename)
		{
			filename = SaveGamePath + "/internal/" + filename + _saveGameFileExtension;

			if (File.Exists(filename))
			{
				return loadSavegameDescriptor(filename);
			}

			return null;
		}

		/// <summary>
		/// Lists only files directly in SaveGamePath, so the internal and campaigns subfolders are
		/// left out; a missing folder yields an empty array.
		/// </summary>
		public SaveGameDescriptor[] GetSavegames()
		{
			List<SaveGameDescriptor> savegames = new List<SaveGameDescriptor>();

			var path = SaveGamePath;

			if (Directory.Exists(path))
			{
				string[] filenames = Directory.GetFiles(path, "*" + _saveGameFileExtension);
				foreach (string file in filenames)
				{
					SaveGameDescriptor descriptor = null;
					try
					{
						descriptor = loadSavegameDescriptor(file);
					}
					catch (Exception e) when (e is System.Xml.XmlException || e is FormatException || e is ArgumentNullException)
					{
						// Files that throw XML, format or null-argument errors are logged and
						// skipped, so one damaged save does not hide the rest.
						Logger.Log("Savegame " + file + " can't be read: " + e.Message, LogLevel.Warning);
					}

					if (descriptor != null)
						savegames.Add(descriptor);
				}
			}

			// Newest first, by the date stored inside each file rather than the file time.
			return savegames.OrderByDescending(desc => desc.Date).ToArray();
		}

		/// <summary>
		/// Players are replaced only when a map/state/processor node exists; otherwise
		/// descriptor.Players keeps its prior value.
		/// </summary>
		public void FillDescriptor(GameDescriptor descriptor, IGraphSerializer saveGameNode)
		{
			descriptor.GameState = saveGameNode;

			var processorNode = saveGameNode.GetChildNode("map/state/processor");
			if (processorNode != null)
				descriptor.Players = GameProcessor.LoadPlayers(processorNode);
		}

		public SaveGameDescriptor SaveSavegame(string name, SaveGameDescriptor descriptor, bool overwrite = false)
		{
			var xml = _resourceManager.GetSerializer("battleworldsdata");
			var saveGameNode = xml.CreateChildNode("savegame");
			var mapNode = saveGameNode.CreateChildNode("map");

			// The map state must be written before FillDescriptor, which looks for the processor
			// node under this map node.
			_game.SaveMapState(mapNode);

			FillDescriptor(descriptor, saveGameNode);

			// Overwrites any date the caller set; this value is what the loader parses and the
			// listing sorts by.
			descriptor.Date = DateTime.Now;
			saveGameNode.SetAttribute("name", name);
			saveGameNode.SetAttribute("gameversion", GameApplication.Version);
			saveGameNode.SetAttribute("date", descriptor.Date);
			saveGameNode.SetAttribute("campaignId", GameApplication.Instance.StateHandler.CampaignId);
			saveGameNode.SetAttribute("campaignNodeId", GameApplication.Instance.StateHandler.CampaignNodeId);
			saveGameNode.SetAttribute("mapGuid", GameApplication.Instance.StateHandler.MapGuid.ToString());

			string content = xml.GetAsString();

			string filename = descriptor.Filename;

			descriptor.Name = name;

			var path = SaveGamePath;

			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);

			// The file goes to descriptor.Filename; name only sets the attribute and
			// descriptor.Name.
			_resourceManager.WriteFileContents(filename, content);

			return descriptor;
		}

		public SaveGameDescriptor CreateInternalSavegame(string name)
		{
			var path = Path.Combine(SaveGamePath, "internal");

			if (!Directory.Exists(path))
				Directory.CreateDirectory(path);

			string filename = Path.Combine(path, name + _saveGameFileExtension);

			Logger.Log("Saving to " + filename, LogLevel.Log);

			var descriptor = new SaveGameDescriptor();
			descriptor.Filename = filename;

			return SaveSavegame(name, descriptor);
		}

		public SaveGameDescriptor CreateSavegame(string name)
		{
			string filename = GetFileName(name);

			var descriptor = new SaveGameDescriptor();
			descriptor.Filename = filename;
			descriptor.Date = DateTime.Now;

			return SaveSavegame(name, descriptor);
		}

		/// <summary>
		/// Returns the first free numbered name: if savegame1 and savegame2 exist, it gives
		/// savegame3.bwg; if savegame1 through savegame999 all exist, it returns null.
		/// </summary>
		private string GetFileName(string name)
		{
			string filename;

			for (int c = 1 ; c < 1000 ; c++)
			{
				filename = SaveGamePath + "/savegame" + c + _saveGameFileExtension;

				if (!File.Exists(filename))
					return filename;
			}

			return null;
		}

		/// <summary>
		/// Returns null when the file cannot be opened as a serializer; absent campaign ids default
		/// to -1.
		/// </summary>
		private SaveGameDescriptor loadSavegameDescriptor(string filename)
		{
			var serializer = _resourceManager.GetFileAsSerializer(filename, "battleworldsdata");
			if (serializer == null) return null;
			SaveGameDescriptor descriptor = new SaveGameDescriptor();

			descriptor.Filename = filename;

			var saveGameNode = serializer.GetChildNode("savegame");
			descriptor.Name = saveGameNode.GetAttribute<string>("name", null);
			// The date must parse with the invariant culture; a missing or malformed date throws,
			// and GetSavegames leaves the file out.
			descriptor.Date = DateTime.Parse(saveGameNode.GetAttribute<string>("date", null), CultureInfo.InvariantCulture);

			descriptor.CampaignId = saveGameNode.GetAttribute<int>("campaignId", -1);
			descriptor.CampaignNodeId = saveGameNode.GetAttribute<int>("campaignNodeId", -1);

			Guid mapGuid = Guid.Empty;
			
			if (saveGameNode.HasAttribute("mapGuid"))
			{
				var strMapGuid = saveGameNode.GetAttribute("mapGuid", "");
				try
				{
					// An unparsable guid throws here and is swallowed, leaving Guid.Empty so the
					// rest of the descriptor still loads.
					mapGuid = new Guid(strMapGuid);
				}
				catch { }
			}

			descriptor.MapGuid = mapGuid;

			FillDescriptor(descriptor, saveGameNode);

			return descriptor;
		}

		/// <summary>
		/// File names are zero-padded and titles one-based: slot 0 gives autosave_00 titled
		/// "Autosave 1". The index moves on before saving and wraps to 0 at _maxAutosaves, so with
		/// two slots saves alternate 00, 01, 00.
		/// </summary>
		public void CreateAutoSave()
		{
			if (!_autoSaveInitialized)
				initializeAutoSave();

			var filename = "autosave_" + _currentAutosave.ToString("D2");
			var title = "Autosave " + (_currentAutosave + 1);

			var path = Path.Combine(SaveGamePath, filename + _saveGameFileExtension);

			var descriptor = new SaveGameDescriptor();
			descriptor.Filename = path;
			descriptor.Name = title;

			_currentAutosave++;

			if (_currentAutosave >= _maxAutosaves)
				_currentAutosave = 0;

			this.SaveSavegame(title, descriptor);
		}

		/// <summary>
		/// Picks the first missing slot, or the first slot older than the one before it. Example:
		/// 00 at 10:00 and 01 at 09:00 selects slot 1; 00 at 09:00 and 01 at 10:00 finishes the
		/// loop, so _currentAutosave keeps its value.
		/// </summary>
		private void initializeAutoSave()
		{
			// Tick zero is the earliest DateTime, so the first existing slot never counts as
			// older.
			DateTime lastDatetime = new DateTime(0);

			for (int c = 0 ; c < _maxAutosaves ; c++)
			{
				var filename = SaveGamePath + "/autosave_" + c.ToString("D2") + _saveGameFileExtension;

				if (!File.Exists(filename))
				{
					_currentAutosave = c;
					break;
				}

				DateTime timestamp = File.GetLastWriteTime(filename);

				if (timestamp < lastDatetime)
				{
					_currentAutosave = c;
					break;
				}

				lastDatetime = timestamp;
			}

			_autoSaveInitialized = true;
		}

		/// <summary>
		/// Always overwrites the single quicksave.bwg, then shows a translated notification.
		/// </summary>
		public void CreateQuicksave()
		{
			string filename = "quicksave";
			string title = "Quicksave";

			var path = Path.Combine(SaveGamePath, filename + _saveGameFileExtension);

			var descriptor = new SaveGameDescriptor();
			descriptor.Filename = path;
			descriptor.Name = "Quicksave";

			this.SaveSavegame(title, descriptor);
			GameApplication.Instance.Notification.SetNotification(GameApplication.Instance.I18n.Translate("notification_quicksaveCreated"), null);
		}

		public SaveGameDescriptor LoadQuicksave()
		{
			string filename = "quicksave";
			var path = Path.Combine(SaveGamePath, filename + _saveGameFileExtension);

			if (File.Exists(path))
			{
				return loadSavegameDescriptor(path);
			}

			return null;
		}

		/// <summary>
		/// Example: id 3 reads campaigns/campaign_3.bwg; returns null if it is absent.
		/// </summary>
		internal SaveGameDescriptor GetCampaignSaveGame(int id)
		{
			var path = SaveGamePath + "/campaigns/campaign_" + id + _saveGameFileExtension;
			
			if (!File.Exists(path))
				return null;

			return loadSavegameDescriptor(path);
		}
	}

	public class Replay
	{
		private IGraphSerializer _data;

		public IGraphSerializer StartGameState { get { return _startGamestate; } }

		public IGraphSerializer Data { get { return _data; } }

		private IGraphSerializer _startGamestate;
		private IGraphSerializer _orderChain;

		/// <summary>
		/// Reuses or creates the gamestate and orderchain children, so the other members always
		/// have nodes to work on.
		/// </summary>
		public Replay(IGraphSerializer data)
		{
			_data = data;

			_startGamestate = _data.GetChildNode("gamestate");
			if (_startGamestate == null)
				_startGamestate = _data.CreateChildNode("gamestate");

			_orderChain = _data.GetChildNode("orderchain");
			if (_orderChain == null)
				_orderChain = _data.CreateChildNode("orderchain");
		}

		public int GetNumOrders()
		{
			return _orderChain.GetChildNodes("order").Count();
		}

		/// <summary>
		/// Each order becomes a new child at the end of the chain, so stored order follows call
		/// order.
		/// </summary>
		internal void AppendOrder(Order order)
		{
			OrderFactory.SerializeOrder(order, _orderChain.CreateChildNode("order"));
		}

		/// <summary>
		/// index selects among the same order children that GetNumOrders counts.
		/// </summary>
		internal Order GetOrder(int index)
		{
			var node = _orderChain.GetChildNode("order", index);
			return OrderFactory.DeserializeOrder(node);
		}
	}
}
