/*
 * Turns each "mapobject" child of a manifest node into a MapObjectTemplate and adds it to the
 * template collection given at construction. LoadManifest drives the loop, and LoadTemplate reads
 * each attribute with its own default. LoadHexSet gathers the blocked and listener hexes, and the
 * optional onenter and onleave blocks become action lists. The loader keeps no state of its own
 * beyond that shared collection, so several manifests can be fed through one instance.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.MapObjects
{
    /// <summary>
    /// Builds MapObjectTemplate objects from the "mapobjects" manifest section, one per
    /// "mapobject" node; an entry that fails is logged and skipped, as with unit templates.
    /// </summary>
    public class MapObjectTemplateLoader : IManifestLoader
    {
        private MapObjectTemplates _templates;

        public MapObjectTemplateLoader(MapObjectTemplates templates)
        {
            _templates = templates;
        }

        public void LoadManifest(IGraphSerializer element)
        {
            foreach (var objectElement in element.GetChildNodes("mapobject"))
            {
                try
                {
                    // AddTemplate runs only after LoadTemplate returns, so a template that throws
                    // part way through is never added half-built.
                    _templates.AddTemplate(LoadTemplate(objectElement));
                }
                catch (Exception e)
                {
                    // The name is read again just for the message; an entry without a name logs an
                    // empty name, because null concatenates as empty text.
                    Logger.Log("Error Loading map object template " + objectElement.GetAttribute<string>("name", null)
                        + Environment.NewLine + e.Message, LogLevel.Error);
                }
            }
        }

        private MapObjectTemplate LoadTemplate(IGraphSerializer objectElement)
        {
            var template = new MapObjectTemplate();
            template.Name = objectElement.GetAttribute<string>("name", null);
            // DisplayName falls back to Name, so an entry with only name="x" shows "x".
            template.DisplayName = objectElement.GetAttribute("displayName", template.Name);
            template.Category = objectElement.GetAttribute<string>("category", null);
            // -1 makes the object impassable, 0 leaves the field's own cost.
            template.MovecostID = objectElement.GetAttribute<int>("movecostid", 0);
            template.LifeTime = objectElement.GetAttribute<int>("lifetime", 0);
            template.FollowUp = objectElement.GetAttribute<string>("followup", null);
            template.BuilderPlaceable = objectElement.GetAttribute<bool>("placeable", false);
            template.ShouldBeHighlighted = objectElement.GetAttribute<bool>("highlight", false);
            template.InfoText = objectElement.GetAttribute<bool>("infotext", false);
            // Both hex sets are built by LoadHexSet from the nodes under the occupation element.
            template.BlockedHexes = LoadHexSet(objectElement.GetChildNodes("occupation/blockedhex"));
            template.ListenerHexes = LoadHexSet(objectElement.GetChildNodes("occupation/listenerhex"));
            template.IncludeTags = TagCollection.LoadTags(objectElement, "include_for", false);
            template.ExcludeTags = TagCollection.LoadTags(objectElement, "exclude_for", false);
            // The action lists are assigned only when the onenter or onleave node exists;
            // otherwise those properties keep their default value.
            var enter = objectElement.GetChildNode("onenter");
            if (enter != null)
                template.EnterActions = ActionFactory.FromXml(enter.GetChildNodes("action"), false);
            var leave = objectElement.GetChildNode("onleave");
            if (leave != null)
                template.LeaveActions = ActionFactory.FromXml(leave.GetChildNodes("action"), false);
            return template;
        }

        /// <summary>
        /// A missing x or y reads as 0, so a bare node gives hex (0, 0).
        /// </summary>
        private static HashSet<Hex> LoadHexSet(IEnumerable<IGraphSerializer> hexNodes)
        {
            var result = new HashSet<Hex>();
            foreach (var node in hexNodes)
                result.Add(new Hex(node.GetAttribute<int>("x", 0), node.GetAttribute<int>("y", 0)));
            return result;
        }
    }
}
