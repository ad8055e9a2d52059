/*
 * Assembles one game from the manifest templates and loads or saves it as a tree of named
 * sections. The constructor creates the processor first and threads it, the map and one object
 * registry into the managers, then lists one loader per section. Load and SaveMapState walk that
 * list in the same order, and insert the help manager's section after visibility when this is the
 * application's game. GetStateHash folds the round, the player on turn, the random state and every
 * unit into one integer so two games can be compared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.HexMap;
using GalsaNia.BW.Game.Core.Missions.Abilities;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers.Implementation.Triggers;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Game
{
    public class GameInstance
    {
        public Dialogs.DialogManager Dialogs { get; set; }
        public VariablesManager Variables { get; set; }
        public AI.AiManager Ai { get; set; }
        public Missions.Mission Mission { get; set; }
        public Units.UnitManager Units { get; set; }
        public Map Map { get; set; }
        public Triggers.TriggerManager Triggers { get; set; }
        /// <summary>
        /// Replacing this does not change the generator that GetStateHash and the state loader use;
        /// they keep _random.
        /// </summary>
        public IRandomSource Random { get; set; }
        public LoaderCollection<Triggers.Action> ActionLoaders { get; set; }
        public GameProcessor Processor { get; set; }
        public GalsaNia.BW.Game.Core.MapObjects.MapObjectManager MapObjects { get; set; }
        public GalsaNia.BW.Game.Core.Orders.OrderDispatcher OrderDispatcher { get; set; }
        public PlayerAbilities Abilities { get; set; }
        public GalsaNia.BW.Game.Core.Resources.Serialization.LoaderCollection<GalsaNia.BW.Game.Core.Triggers.TriggerEvent> EventLoaders { get; set; }
        public GameLog GameLog { get; set; }

        /// <summary>
        /// Held as the concrete generator because GetStateHash reads its Z and W and the state
        /// loader restores it.
        /// </summary>
        private readonly RandomGenerator _random;
        private readonly MapTranslationManager _translations;

        // The map's own texts, which come before the language files.
        public MapTranslationManager Translations { get { return _translations; } }

        // Section name and loader, in load order: the map's size and grounds first, then what
        // stands on them, then the state and what refers to units by id.
        private readonly List<KeyValuePair<string, IMapLoader>> _sections = new List<KeyValuePair<string, IMapLoader>>();

        public GameInstance(ManifestData manifest)
        {
            _random = new RandomGenerator();
            Random = _random;
            // The processor comes first because the map, the registry and every manager below are
            // built around it.
            Processor = new GameProcessor(this);
            Map = new Map(manifest.GroundDefs, manifest.StreetDefs, Processor);
            // One registry holds the processor and is shared by the order dispatcher and the unit
            // manager.
            var registry = new Orders.ObjectRegistry();
            registry.Register(Processor);
            OrderDispatcher = new Orders.OrderDispatcher(registry);
            MapObjects = new MapObjects.MapObjectManager(manifest.MapObjectTemplates, Processor, Map);
            Units = new Units.UnitManager(manifest.UnitTemplates, manifest.UnitUpgradeTemplates, Processor, Map, registry,
                Random, MapObjects, OrderDispatcher);
            Mission = new Missions.Mission(Processor, Units);
            Variables = new VariablesManager();
            ActionLoaders = new LoaderCollection<Triggers.Action>();
            EventLoaders = new LoaderCollection<Triggers.TriggerEvent>();
            // Both loader collections are filled before the trigger manager is built from this
            // instance.
            ActionFactory.RegisterWithGame(this);
            RegisterEventLoaders();
            Triggers = new Triggers.TriggerManager(this);
            Ai = new AI.AiManager(this);
            Dialogs = new Dialogs.DialogManager();
            Abilities = new PlayerAbilities(Map);
            // The game log subscribes to the processor's and the unit manager's events in its
            // constructor, so it must be created after both.
            GameLog = new GameLog(this);
            _translations = new MapTranslationManager();

            // Load reads and SaveMapState writes the sections in exactly this list order.
            _sections.Add(new KeyValuePair<string, IMapLoader>("grounds", new GroundMapLoader(Map)));
            _sections.Add(new KeyValuePair<string, IMapLoader>("units", new UnitMapLoader(Units)));
            _sections.Add(new KeyValuePair<string, IMapLoader>("mapobjects", new MapObjectMapLoader(MapObjects)));
            _sections.Add(new KeyValuePair<string, IMapLoader>("state",
                new GameStateLoader(Mission, Processor, OrderDispatcher, _random, Variables)));
            // The trigger and dialog managers act as their own section loaders.
            _sections.Add(new KeyValuePair<string, IMapLoader>("triggers", Triggers));
            _sections.Add(new KeyValuePair<string, IMapLoader>("dialogs", Dialogs));
            _sections.Add(new KeyValuePair<string, IMapLoader>("ai", new AI.AiLoader(Ai)));
            _sections.Add(new KeyValuePair<string, IMapLoader>("translations", _translations.GetMapLoader()));
            _sections.Add(new KeyValuePair<string, IMapLoader>("visibility", new VisibilityMapLoader(Map)));
            _sections.Add(new KeyValuePair<string, IMapLoader>("gamelog", new GameLogLoader(GameLog)));
        }

        /// <summary>
        /// Adds one loader per trigger event type to EventLoaders.
        /// </summary>
        private void RegisterEventLoaders()
        {
            EventLoaders.AddLoader(new UnitDiedEventLoader());
            EventLoaders.AddLoader(new AllDestroyedEventLoader());
            EventLoaders.AddLoader(new UnitSelectedEventLoader());
            EventLoaders.AddLoader(new UnitFoughtEventLoader());
            EventLoaders.AddLoader(new TurnStartedEventLoader());
            EventLoaders.AddLoader(new NamedEventEventLoader());
            EventLoaders.AddLoader(new FieldDiscoveredEventLoader());
            EventLoaders.AddLoader(new UnitProximityEventLoader());
            EventLoaders.AddLoader(new UnitLeftEventLoader());
            EventLoaders.AddLoader(new VariableChangedEventLoader());
            EventLoaders.AddLoader(new CountEventTriggerEventLoader());
            EventLoaders.AddLoader(new AllTriggeredTriggerEventLoader());
            EventLoaders.AddLoader(new OneTriggeredEventLoader());
            EventLoaders.AddLoader(new UnitChangedTeamEventLoader());
            EventLoaders.AddLoader(new HasUnitEventLoader());
        }

        /// <summary>
        /// Loads the map document's root element or the map node of a save game; a missing
        /// section leaves that part as it is.
        /// </summary>
        public void Load(IGraphSerializer map)
        {
            // Units, map objects and the log are emptied first, so a reload replaces the previous
            // game's contents instead of adding to them.
            Units.Clear();
            MapObjects.Clear();
            GameLog.Reset();
            // A missing width or height reads as 0; SaveMapState writes both attributes.
            Map.SetSize(map.GetAttribute<int>("width", 0), map.GetAttribute<int>("height", 0));
            // Every section, including help when present, loads between BeginLoad and EndLoad.
            Map.BeginLoad();
            foreach (var section in Sections)
            {
                // The child is looked up under the same key that SaveMapState writes.
                IGraphSerializer node = map.GetChildNode(section.Key);
                if (node != null)
                    section.Value.LoadMap(node);
            }
            Map.EndLoad();
        }

        /// <summary>
        /// Writes the game into a save game node as its "map" child, the form SaveGameManager
        /// writes and reads.
        /// </summary>
        public void SaveGamestate(IGraphSerializer node)
        {
            SaveMapState(node.CreateChildNode("map"));
        }

        /// <summary>
        /// Writes every section; Load of the node restores the game.
        /// </summary>
        public void SaveMapState(IGraphSerializer mapNode)
        {
            mapNode.SetAttribute("width", Map.Width);
            mapNode.SetAttribute("height", Map.Height);
            // Every section gets a child node whether or not it has data, so a saved map contains
            // all of them.
            foreach (var section in Sections)
                section.Value.SaveMap(mapNode.CreateChildNode(section.Key));
        }

        private IEnumerable<KeyValuePair<string, IMapLoader>> Sections
        {
            get
            {
                // The enumeration is lazy, so the help check runs on each walk and sees the
                // application's current Game and HelpManager. Inside GameApplication's
                // constructor, Game is assigned only after this instance is built, so no help
                // section applies before then.
                foreach (var section in _sections)
                {
                    yield return section;
                    // The application's help manager keeps the tutorial state of its own game.
                    if (section.Key == "visibility" && GameApplication.Instance != null && GameApplication.Instance.Game == this
                        && GameApplication.Instance.HelpManager != null)
                        yield return new KeyValuePair<string, IMapLoader>("help", GameApplication.Instance.HelpManager);
                }
            }
        }

        /// <summary>
        /// Equal on two machines with the same state: units with their fields and health, the
        /// round, the player on turn and the random generator.
        /// </summary>
        public int GetStateHash()
        {
            // Overflow wraps instead of throwing. With seed 17 and factor 31, order matters: round
            // 3 then team 1 gives 17*31+3 = 530, then 530*31+1 = 16431.
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + Processor.CurrentRound;
                // When no player is on turn, the team counts as 0.
                hash = hash * 31 + (Processor.CurrentPlayer != null ? Processor.CurrentPlayer.Team : 0);
                hash = hash * 31 + (int)_random.Z;
                hash = hash * 31 + (int)_random.W;
                // Sorting by id makes the hash independent of the order in which the unit manager
                // returns its units.
                foreach (var unit in Units.GetUnits().OrderBy(each => each.Id))
                {
                    hash = hash * 31 + unit.Id;
                    hash = hash * 31 + unit.Team;
                    hash = hash * 31 + StableHash(unit.Template.Name);
                    // A unit off the map still adds its id, team, template and hitpoints, but no
                    // position or direction.
                    if (unit.Placement.IsOnMap)
                    {
                        hash = hash * 31 + unit.Placement.Position.X;
                        hash = hash * 31 + unit.Placement.Position.Y;
                        hash = hash * 31 + (int)unit.Placement.Direction;
                    }
                    // A unit without a health module adds nothing for health.
                    var health = unit.Modules.FindFirst<HealthModule>();
                    if (health != null)
                        hash = hash * 31 + health.Hitpoints;
                }
                return hash;
            }
        }

        // string.GetHashCode differs between processes on .NET, so names are hashed here.
        private static int StableHash(string text)
        {
            // This is the same fold with seed 0, and a null name hashes like an empty one, to 0.
            // For example, "AB" gives 65, then 65*31+66 = 2081.
            unchecked
            {
                int hash = 0;
                foreach (char c in text ?? "")
                    hash = hash * 31 + c;
                return hash;
            }
        }
    }
}
