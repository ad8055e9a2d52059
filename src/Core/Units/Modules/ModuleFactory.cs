/*
 * Builds a new unit's modules from its template and its aspect configuration. AddModule adds, in
 * this order: an action module, a visualisation module, a health module when the template has a
 * "hitpoints" property, an experience module when there is an upgrade scheme, one module per
 * aspect in config order, and a movement module last. The movement kind depends on whether any
 * aspect was "trainmovement", so it is chosen only after every aspect has been read. CreateAspect
 * turns one aspect node into a configured module and throws on an unknown type, so one bad aspect
 * stops the whole unit's setup.
 */
using System;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Weapons;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    // Gives a new unit the modules its template asks for: actions, movement, health (the
    // "hitpoints" property), experience (an upgrade scheme), and one module per <aspect> of the
    // template's <aspects> node:
    //   <aspect type="container" capacity="2" noUnload="false" noRepair="false" unloadToContainer="false">
    //     <include_for tag="infantry"/> <exclude_for tag="cargo" self="true"/> <unloadhex x="0" y="1"/></aspect>
    //   <aspect type="mode" start="undeployed"><mode name="undeployed" aura="undeployed" animation="" hidden="false">
    //     <transition event="interact" mode="deployed"/> <skill title="" text="" icon=""/></mode> ...</aspect>
    //   <aspect type="sensor" mayStepOn="true"><event sensor="Radius" min="0" max="0" effect="bombattack"
    //     effectOnOpponent="" affectedFaction="enemy" pruning="StopOnMe" selfinduced="false"/></aspect>
    //   <aspect type="minelayer" mine="mine"><deployhex x="0" y="1"/></aspect>
    //   <aspect type="conquerable" points="2"/>   <aspect type="hitch" front="true" back="true"/>
    //   <aspect type="aircraft"/>   <aspect type="trainmovement"/>   <aspect type="interact">weapons, tools</aspect>
    // Tags are include_for/exclude_for nodes, self="true" for the owner's own tags.
    public class ModuleFactory
    {
        /// <summary>
        /// Passed to mine layers when they are created.
        /// </summary>
        private readonly UnitManager _unitManager;
        /// <summary>
        /// Passed to whichever movement module the unit gets.
        /// </summary>
        private readonly Map _map;

        public ModuleFactory(UnitManager unitManager, Map map)
        {
            _unitManager = unitManager;
            _map = map;
        }

        public void AddModule(UnitTemplate template, Unit newUnit, IGraphSerializer moduleConfig)
        {
            // A template without actions still gets an action module with an empty array, so every
            // unit built here has one.
            newUnit.Modules.Add(new ActionModule(template.Actions ?? new ActionTemplate[0]));
            newUnit.Modules.Add(new VisualisationModule());
            // Without this property the unit gets no health module, and nothing in this factory
            // gives it hit points.
            if (template.Properties != null && template.Properties.ContainsKey("hitpoints"))
                newUnit.Modules.Add(new HealthModule((int)template.Properties["hitpoints"]));
            if (template.UpgradeScheme != null)
                newUnit.Modules.Add(new ExperienceModule(template.UpgradeScheme));

            // Both movement kinds get the template's cost provider wrapped together with the new
            // unit.
            IMoveCostProvider moveCosts = new MovementCostModifier(template.MoveCostProvider, newUnit);
            bool train = false;
            if (moduleConfig != null)
            {
                foreach (IGraphSerializer aspect in moduleConfig.GetChildNodes("aspect"))
                {
                    // A trainmovement aspect only sets this flag; CreateAspect returns null for
                    // it, and the choice takes effect after the loop.
                    if (aspect.GetAttribute("type", "") == "trainmovement") train = true;
                    Module module = CreateAspect(aspect);
                    // Aspect modules follow the fixed ones in config order, which is the order
                    // Find and FindFirst see them in.
                    if (module != null) newUnit.Modules.Add(module);
                }
            }
            newUnit.Modules.Add(train ? new TrainMovementModule(moveCosts, _map) : new MovementModule(moveCosts, _map));
        }

        /// <summary>
        /// Null for aspects that add no module of their own ("interact", "trainmovement").
        /// </summary>
        private Module CreateAspect(IGraphSerializer aspect)
        {
            // A missing type attribute gives the empty string, which falls to the default case and
            // throws.
            string type = aspect.GetAttribute("type", "");
            switch (type)
            {
                case "interact":
                case "trainmovement":
                    return null;
                case "container":
                    // Capacity defaults to 1. Include and exclude tags are each loaded twice, with
                    // the flag true and false; the header notes that self="true" marks tags
                    // matched against the owner's own tags.
                    ContainerModule container = new ContainerModule(aspect.GetAttribute<int>("capacity", 1),
                        TagCollection.LoadTags(aspect, "include_for", true), TagCollection.LoadTags(aspect, "exclude_for", true),
                        TagCollection.LoadTags(aspect, "include_for", false), TagCollection.LoadTags(aspect, "exclude_for", false));
                    container.NoUnload = aspect.GetAttribute<bool>("noUnload", false);
                    container.NoRepair = aspect.GetAttribute<bool>("noRepair", false);
                    container.UnloadToContainerAllowed = aspect.GetAttribute<bool>("unloadToContainer", false);
                    foreach (IGraphSerializer hex in aspect.GetChildNodes("unloadhex"))
                        container.AddUnloadHex(new Hex(hex.GetAttribute<int>("x", 0), hex.GetAttribute<int>("y", 0)));
                    return container;
                case "mode":
                    // The start mode is only a name at this point, and the modes themselves are
                    // added afterwards.
                    ModeModule modes = new ModeModule(aspect.GetAttribute("start", ""));
                    foreach (IGraphSerializer modeNode in aspect.GetChildNodes("mode"))
                    {
                        string name = modeNode.GetAttribute("name", "");
                        ModeModule.Mode mode = new ModeModule.Mode(name, modeNode.GetAttribute("aura", ""), modeNode.GetAttribute("animation", ""), modeNode.GetAttribute<bool>("hidden", false));
                        foreach (IGraphSerializer transition in modeNode.GetChildNodes("transition"))
                            mode.AddTransition(transition.GetAttribute("event", ""), transition.GetAttribute("mode", ""));
                        modes.AddMode(mode);
                        // The skill node is optional, and the skill is registered under the mode's
                        // name.
                        IGraphSerializer skill = modeNode.GetChildNode("skill");
                        if (skill != null)
                            modes.AddSkill(name, skill.GetAttribute("title", ""), skill.GetAttribute("text", ""), skill.GetAttribute("icon", ""));
                    }
                    return modes;
                case "sensor":
                    SensorModule sensor = new SensorModule(aspect.GetAttribute<bool>("mayStepOn", false));
                    foreach (IGraphSerializer sensorEvent in aspect.GetChildNodes("event"))
                    {
                        // Enum.Parse is case-sensitive and throws on a name that is not a member,
                        // so a misspelt sensor or pruning value stops unit creation. Missing
                        // values default to Radius and None.
                        sensor.AddEvent((SensorModule.SensorType)Enum.Parse(typeof(SensorModule.SensorType), sensorEvent.GetAttribute("sensor", "Radius")),
                            sensorEvent.GetAttribute<int>("min", 0), sensorEvent.GetAttribute<int>("max", 0),
                            sensorEvent.GetAttribute("effect", ""), sensorEvent.GetAttribute("effectOnOpponent", ""),
                            TagCollection.LoadTags(sensorEvent, "include_for", true), TagCollection.LoadTags(sensorEvent, "exclude_for", true),
                            TagCollection.LoadTags(sensorEvent, "include_for", false), TagCollection.LoadTags(sensorEvent, "exclude_for", false),
                            Tool.GetAffectedFactionFromString(sensorEvent.GetAttribute("affectedFaction", "all")),
                            (MovementModule.PathPruning)Enum.Parse(typeof(MovementModule.PathPruning), sensorEvent.GetAttribute("pruning", "None")),
                            sensorEvent.GetAttribute<bool>("selfinduced", false));
                    }
                    return sensor;
                case "minelayer":
                    // Deploy hexes go through the same AddUnloadHex method that the container
                    // aspect uses.
                    MineLayerModule mineLayer = new MineLayerModule(_unitManager, aspect.GetAttribute("mine", ""));
                    foreach (IGraphSerializer hex in aspect.GetChildNodes("deployhex"))
                        mineLayer.AddUnloadHex(new Hex(hex.GetAttribute<int>("x", 0), hex.GetAttribute<int>("y", 0)));
                    return mineLayer;
                // A conquerable aspect without points counts 1, and a hitch without attributes
                // couples at both front and back.
                case "conquerable":
                    return new ConquerableModule(aspect.GetAttribute<int>("points", 1));
                case "hitch":
                    return new HitchModule(aspect.GetAttribute<bool>("front", true), aspect.GetAttribute<bool>("back", true));
                case "aircraft":
                    return new AircraftModule();
                default:
                    throw new ArgumentException("Unknown aspect type " + type);
            }
        }
    }
}
