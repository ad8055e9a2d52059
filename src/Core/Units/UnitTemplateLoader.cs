/*
 * Builds UnitTemplate objects from a units manifest graph and registers them with the
 * UnitTemplates collection passed to the constructor. LoadManifest walks each unit node and hands
 * it to LoadUnitTemplate. That method reads the unit's attributes and child nodes through one
 * helper per section: properties, build info, tags, resources, movement, actions, weapons and
 * tools, upgrade scheme and blocked hexes. An exception while reading a unit drops only that unit:
 * it is logged, and loading continues with the next one. Most optional sections come back as null
 * when absent, while stats, build and movement are read without a null check.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Collections.Generic;

using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Upgrades;
using GalsaNia.BW.Game.Core.Units.Weapons;
using GalsaNia.BW.Game.Core.Units.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Units
{
    public class UnitTemplateLoader : IManifestLoader
    {
        private UnitTemplates _unitTemplates;

        public UnitTemplateLoader( UnitTemplates templates )
        {
            _unitTemplates = templates;
        }

        /// <summary>
        /// Each "unit" child is read on its own. An exception while building or adding its template
        /// is caught and logged at error level with the unit's name and message. Loading then goes
        /// on, so a bad entry drops only itself.
        /// </summary>
        public void LoadManifest( IGraphSerializer unitsElement )
        {
            foreach ( var unitElement in unitsElement.GetChildNodes( "unit" ) )
            {
                try
                {
                    UnitTemplate template = LoadUnitTemplate( unitElement );
                    _unitTemplates.AddTemplate( template);
                }
                catch ( Exception e )
                {
                    string templateName = unitElement.GetAttribute<string>( "name", null );
                    Logger.Log( "Error Loading template " + templateName + Environment.NewLine + e.Message, LogLevel.Error );
                }
            }
        }

        /// <summary>
        /// Defaults: showInUnitInfo and placeable are true, visualTemplate falls back to the unit's
        /// own name, and wreckType falls back to "wreck". If the stats, build or movement node
        /// comes back as null, dereferencing it throws, and LoadManifest then skips the unit.
        /// </summary>
        private UnitTemplate LoadUnitTemplate( IGraphSerializer unitElement )
        {
            UnitTemplate result = new UnitTemplate();
            result.Name = unitElement.GetAttribute<string>( "name", null );
            result.ShowInUnitInfo = unitElement.GetAttribute<bool>( "showInUnitInfo", true );
            result.VisualTemplate = unitElement.GetAttribute<string>( "visualTemplate", result.Name );
            result.WreckType = unitElement.GetAttribute( "wreckType", "wreck" );
            result.DisplayName = unitElement.GetChildNode( "stats" ).GetAttribute<string>( "name", null );
            result.ArmorClass = unitElement.GetChildNode( "stats" ).GetAttribute<string>( "armorclass", null );
            result.Category = unitElement.GetAttribute<string>( "category", null );
            result.Properties = LoadProperties( unitElement.GetChildNodes( "property" ) );
            result.BuildInfo = LoadBuildInfo( unitElement.GetChildNode( "build" ) );
            result.Tags = LoadTags( unitElement.GetChildNodes( "tag" ) );
            result.Resources = LoadResourceTable( unitElement.GetChildNode( "resourcetable" ) );
            result.MoveCostProvider = LoadMovementCost( unitElement.GetChildNode( "movement" ) );
            result.Actions = LoadActions( unitElement.GetChildNodes( "action" ) );
            // Weapons are added before other tools, so they come first in the shared collection.
            ToolCollection tools = new ToolCollection();
            LoadWeapons( tools, unitElement.GetChildNodes( "aspects/aspect/weapon" ) );
            LoadTools( tools, unitElement.GetChildNodes( "aspects/aspect/tool" ) );
            result.Tools = tools;
            result.UpgradeScheme = LoadUpgradeScheme( unitElement.GetChildNode( "upgradescheme" ) );
            result.BlockedHexes = LoadHexSet( unitElement.GetChildNodes("occupation/blockedhex"));
            result.BuilderPlaceable = unitElement.GetAttribute<bool>("placeable", true);
            // Stores the raw aspects node, the same node whose weapon and tool children were
            // parsed above.
            result.ModuleConfig = unitElement.GetChildNode("aspects");

            // Only the faction name is read
            var factionElement = unitElement.GetChildNode("faction");
            result.Faction = factionElement != null ? factionElement.GetAttribute("name", string.Empty) : string.Empty;

            return result;
        }

        /// <summary>
        /// Returns null only when the enumerable itself is null; no nodes give an empty set. A
        /// missing x or y reads as 0.
        /// </summary>
        private HashSet<Hex> LoadHexSet( IEnumerable<IGraphSerializer> blockedHexesNodes )
        {
            if ( blockedHexesNodes == null )
                return null;
            
            var result = new HashSet<Hex>();
            foreach ( var eachNode in blockedHexesNodes )
            {
                int ex = eachNode.GetAttribute<int>( "x", 0 );
                int ey = eachNode.GetAttribute<int>( "y", 0 );
                result.Add( new Hex( ex, ey ) );
            }

            return result;
        }

        /// <summary>
        /// Returns null when there is no upgradescheme node. Each entry keeps type and gridPos as
        /// strings, empty when missing. Its prerequisite is the text of its prereq child, or null
        /// when there is none.
        /// </summary>
        private UpgradeSchemeTemplate LoadUpgradeScheme( IGraphSerializer upgradeSchemeNode )
        {
            if ( upgradeSchemeNode == null )
                return null;
            
            var result = new UpgradeSchemeTemplate();
            foreach ( var upgradeXml in upgradeSchemeNode.GetChildNodes("upgrade") )
            {
                var name = upgradeXml.GetAttribute("type", "");
                var gridPosition = upgradeXml.GetAttribute("gridPos", "");
                string prerequisite = null;
                var prereqXml = upgradeXml.GetChildNode("prereq");
                if (prereqXml != null)
                    prerequisite = prereqXml.Text;

                result.Add( new UpgradeScemeEntry()
                {
                    GridPosition = gridPosition,
                    Name = name,
                    Prerequisite = prerequisite
                } );
            }

            return result;
        }

        /// <summary>
        /// The type attribute picks the tool class. The three listed types get their own class, and
        /// any other type, including a missing one, gets a plain Tool. The type string is stored
        /// unchanged either way.
        /// </summary>
        private void LoadTools( ToolCollection tools, IEnumerable<IGraphSerializer> toolsXml )
        {
            foreach ( var toolXml in toolsXml )
            {
                string toolType = toolXml.GetAttribute<string>( "type", null );
                Tool tool = null;

                switch ( toolType )
                {
                    case "hacker_weapon":
                        tool = new ConquerTool();
                        break;
                    case "repair_tool":
                        tool = new RepairTool();
                        break;
                    case "demine_and_pickup_tool":
                        tool = new DemineAndRemoveTool();
                        break;
                    default:
                        tool = new Tool();
                        break;
                }

                tool.Type = toolType;
                Dictionary<string, float> properties = LoadProperties( toolXml.GetChildNodes( "property" ) );
                foreach ( var each in properties )
                    tool.Properties.Set( each.Key, each.Value );
                tool.Costs = LoadCosts( toolXml.GetChildNodes( "cost" ) );
                // ActionCost is set only when the attribute exists, so otherwise the tool keeps
                // its own default. The "attack" fallback therefore never applies.
                if(toolXml.HasAttribute("actioncost"))
                    tool.ActionCost = ActionTemplate.GetTypeFromString(toolXml.GetAttribute("actioncost", "attack"));
                tool.EffectOnSelf = toolXml.GetAttribute( "effectOnSelf", null );
                tool.EffectOnOpponent = toolXml.GetAttribute( "effectOnOpponent", null );
                tool.AffectedFaction = Tool.GetAffectedFactionFromString( toolXml.GetAttribute( "affectedFaction", "all" ) );
                LoadTags( tool, toolXml );

                // A tool is active unless its node says otherwise. The flag goes to the
                // collection, not to the tool.
                bool active = toolXml.GetAttribute<bool>( "active", true );
                tools.Add( tool, active );
            }
        }

        /// <summary>
        /// Editor compatible with the actual tag implementation, because it can handle more 
        /// than one tag. Since there is no way to show such a table in the editor, tags can only be
        /// added and removed from the units directly in the manifest.
        /// </summary>
        private void LoadTags( Tool tool, IGraphSerializer toolXml )
        {
            // An include_for node adds to an include set and an exclude_for node to an exclude
            // set. self="true" picks the tool's own side; anything else picks the target side.
            // Nodes without a tag are skipped. Each collection is created only for its first tag,
            // so unused ones stay null.
            foreach ( var xmlNode in toolXml.GetChildNodes( "include_for" ) )
            {
                string targetTag = xmlNode.GetAttribute( "tag", "" );
                if ( string.IsNullOrEmpty( targetTag ) )
                    continue;

                bool self = xmlNode.GetAttribute<bool>( "self", false );
                if ( self )
                {
                    if ( tool.SelfIncludeTags == null )
                        tool.SelfIncludeTags = new TagCollection();

                    tool.SelfIncludeTags.Add( targetTag );
                }
                else
                {
                    if ( tool.TargetIncludeTags == null )
                        tool.TargetIncludeTags = new TagCollection();

                    tool.TargetIncludeTags.Add( targetTag );
                }
            }

            foreach ( var xmlNode in toolXml.GetChildNodes( "exclude_for" ) )
            {
                string targetTag = xmlNode.GetAttribute( "tag", "" );
                if ( string.IsNullOrEmpty( targetTag ) )
                    continue;

                bool self = xmlNode.GetAttribute<bool>( "self", false );
                if ( self )
                {
                    if ( tool.SelfExcludeTags == null )
                        tool.SelfExcludeTags = new TagCollection();

                    tool.SelfExcludeTags.Add( targetTag );
                }
                else
                {
                    if ( tool.TargetExcludeTags == null )
                        tool.TargetExcludeTags = new TagCollection();

                    tool.TargetExcludeTags.Add( targetTag );
                }
            }
        }

        private void LoadWeapons( ToolCollection tools, IEnumerable<IGraphSerializer> weaponsXml )
        {
            // Every weapon node becomes a plain Weapon, whatever its type. Unlike tools, weapons
            // never read actioncost or affectedFaction, and allowsOpportunityAttack defaults to
            // true.
            foreach ( var toolXml in weaponsXml )
            {
                Weapon weapon = new Weapon();
                weapon.Type = toolXml.GetAttribute<string>( "type", null );
                Dictionary<string, float> properties = LoadProperties( toolXml.GetChildNodes( "property" ) );
                foreach ( var each in properties )
                    weapon.Properties.Set( each.Key, each.Value );

                weapon.EffectOnSelf = toolXml.GetAttribute( "effectOnSelf", null );
                weapon.EffectOnOpponent = toolXml.GetAttribute( "effectOnOpponent", null );
                weapon.Costs = LoadCosts( toolXml.GetChildNodes( "cost" ) );
                weapon.AllowsOpportunityAttack = toolXml.GetAttribute<bool>( "allowsOpportunityAttack", true );
                LoadTags( weapon, toolXml );

                bool active = toolXml.GetAttribute<bool>( "active", true );
                tools.Add( weapon, active );
            }
        }

        /// <summary>
        /// Returns null both when the table node is missing and when it has no resource entries,
        /// because the collection is created only for the first entry. Missing value, cap and
        /// change read as 0, and notifyOutOfAmmo reads as false.
        /// </summary>
        private ResourceCollection LoadResourceTable( IGraphSerializer resourceTable )
        {
            ResourceCollection result = null;
            if ( resourceTable == null )
                return result;
            
            foreach ( var resourceXml in resourceTable.GetChildNodes( "resource" ) )
            {
                if ( result == null )
                    result = new ResourceCollection();
                
                string resourceType = resourceXml.GetAttribute<string>( "type", null );
                int resourceValue = resourceXml.GetAttribute<int>( "value", 0 );
                int resourceCap = resourceXml.GetAttribute<int>( "cap", 0 );
                int resourceChange = resourceXml.GetAttribute<int>( "change", 0 );
                bool notifyOutOfAmmo = resourceXml.GetAttribute<bool>( "notifyOutOfAmmo", false );

                result.InitResource( new Resource( resourceType, resourceValue, resourceCap, resourceChange, notifyOutOfAmmo ) );
            }

            return result;
        }

        /// <summary>
        /// Returns null, not an empty collection, when there are no cost nodes. A cost without an
        /// amount adds 0.
        /// </summary>
        private ResourceCostCollection LoadCosts( IEnumerable<IGraphSerializer> costsXml )
        {
            ResourceCostCollection result = null;
            foreach ( var costXml in costsXml )
            {
                if ( result == null )
                    result = new ResourceCostCollection();

                string resourceType = costXml.GetAttribute<string>( "resourcetype", null );
                int amount = costXml.GetAttribute<int>( "amount", 0 );
                result.AddCost( resourceType, amount );
            }

            return result;
        }
        
        /// <summary>
        /// Each action node yields one template, with its type parsed from the type attribute. No
        /// nodes give an empty array, not null.
        /// </summary>
        private ActionTemplate[] LoadActions( IEnumerable<IGraphSerializer> actionNodes )
        {
            var result = new List<ActionTemplate>();
            
            foreach ( var actionXml in actionNodes )
            {
                string type = actionXml.GetAttribute<string>( "type", null );
                ActionTemplate action = new ActionTemplate()
                {
                    Type = ActionTemplate.GetTypeFromString( type )
                };

                result.Add( action );
            }

            return result.ToArray();
        }

        /// <summary>
        /// Key -1 holds the base cost from the movement node's own cost attribute, or -1 if that is
        /// absent. A movecost without an id lands on key 0, and a repeated id keeps the last cost.
        /// Example: cost="3" plus movecost id 2 with cost 5 gives {-1:3, 2:5}.
        /// </summary>
        private IMoveCostProvider LoadMovementCost( IGraphSerializer movement )
        {
            var movementCosts = new Dictionary<int, int>();
            movementCosts[ -1 ] = movement.GetAttribute<int>( "cost", -1 );
            foreach ( var movecostXml in movement.GetChildNodes( "movecost" ) )
                movementCosts[ movecostXml.GetAttribute<int>( "movecostID", 0 ) ] = movecostXml.GetAttribute<int>( "cost", 0 );

            IMoveCostProvider result = new MovementCost( movementCosts );
            // Each amphibious decorator wraps the current provider, so two such nodes wrap it
            // twice. Other decorator types are ignored.
            foreach ( var decoratorXml in movement.GetChildNodes( "decorator" ) )
            {
                var decorator = decoratorXml.GetAttribute( "type", "" );
                if ( decorator == "amphibious" )
                    result = new AmphibiousMovementcostDecorator( result );
            }

            return result;
        }

        /// <summary>
        /// Collects the text of each tag node in order, duplicates included.
        /// </summary>
        private List<string> LoadTags( IEnumerable<IGraphSerializer> tagNodes )
        {
            List<string> result = new List<string>();
            foreach ( var xmlNode in tagNodes )
            {
                result.Add( xmlNode.Text );
            }

            return result;
        }

        /// <summary>
        /// A missing cost or time reads as 0.
        /// </summary>
        private UnitBuildInfo LoadBuildInfo( IGraphSerializer buildNode )
        {
            return new UnitBuildInfo()
            {
                Cost = buildNode.GetAttribute<int>( "cost", 0 ),
                Time = buildNode.GetAttribute<int>( "time", 0 )
            };
        }

        /// <summary>
        /// Properties with an empty or missing value are skipped. Values parse with the invariant
        /// culture, so "1.5" reads the same under any system locale. Text that is not a number
        /// throws, which fails the whole unit in LoadManifest. A repeated name keeps the last
        /// value.
        /// </summary>
        private Dictionary<string, float> LoadProperties( IEnumerable<IGraphSerializer> propertyNodes )
        {
            Dictionary<string, float> result = new Dictionary<string, float>();

            foreach ( var xmlnode in propertyNodes )
            {
                string val = xmlnode.GetAttribute("value", "");
                if(!string.IsNullOrEmpty(val))
                    result[ xmlnode.GetAttribute<string>( "name", null ) ] = float.Parse( xmlnode.GetAttribute<string>( "value", null ), CultureInfo.InvariantCulture );
            }

            return result;
        }
    }
}
