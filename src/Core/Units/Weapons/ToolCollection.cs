/*
 * Keeps a unit's tools in an active list and an inactive list, optionally copied from a template
 * collection. Lookups and evaluations consider only active tools whose interaction-type flags
 * overlap the requested ones, taking them in list order. SetActive moves tools between the two
 * lists by their Type name. HasChanges and SaveGameState compare both lists against the template,
 * and LoadGameState replays the saved differences through SetActive.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units.Resources;

using UnityEngine;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Units.Weapons
{
    public class ToolCollection : IEnumerable<Tool>
    {
        /// <summary>
        /// List order matters: FindTool returns the first qualifying tool in this order.
        /// </summary>
        private List<Tool> _activeTools;
        private List<Tool> _inactiveTools;

        /// <summary>
        /// Baseline whose list membership HasChanges and SaveGameState compare against.
        /// </summary>
        private ToolCollection _template;

        public ToolCollection()
        {
            _template = null;
            _activeTools = new List<Tool>();
            _inactiveTools = new List<Tool>();
        }

        public ToolCollection(ToolCollection tools)
        {
            // The lists are copied, so SetActive here leaves the template's lists untouched, but
            // both hold the same Tool objects, which lets the Contains checks in HasChanges match
            // them.
            _template = tools;
            _activeTools = new List<Tool>(tools._activeTools);
            _inactiveTools = new List<Tool>(tools._inactiveTools);
        }

        internal Tool FindTool(Unit sourceUnit, Unit targetUnit, ResourceCollection resource, Tool.InteractionType interactionTypes, bool considerResources)
        {
            foreach (var tool in _activeTools)
            {
                // A tool qualifies if it shares at least one flag bit with the request, e.g. tool
                // flags 6 & requested 2 gives 2, which passes.
                if ((tool.InteractionTypes & interactionTypes) <= 0)
                    continue;

                if (tool.CanBeUsedOn(sourceUnit, targetUnit, resource, considerResources).Possible)
                    return tool;
            }

            return null;
        }

        internal Tool FindTool(Unit sourceUnit, Hex sourcePosition, Unit targetUnit, Hex targetPosition, ResourceCollection resource, Tool.InteractionType interactionTypes)
        {
            foreach (var tool in _activeTools)
            {
                if ((tool.InteractionTypes & interactionTypes) > 0)
                {
                    // This overload always takes resources into account.
                    if (tool.CanBeUsedOn(sourceUnit, sourcePosition, targetUnit, targetPosition, resource, true).Possible)
                        return tool;
                }
            }

            return null;
        }

        public IEnumerable<CanInteractResult> EvaluateTools(Unit sourceUnit, Unit targetUnit, ResourceCollection resource, Tool.InteractionType interactionTypes)
        {
            // Evaluated lazily, so CanBeUsedOn runs again each time the result is enumerated.
            return _activeTools.Where(tool => (tool.InteractionTypes & interactionTypes) > 0)
                               .Select(tool => tool.CanBeUsedOn(sourceUnit, targetUnit, resource, true));
        }

        /// <summary>
        /// Returns the first possible result. Otherwise it returns the failure from the first
        /// matching tool, or a NONE failure when no active tool matches the types.
        /// </summary>
        public CanInteractResult GetFirstCanInteractResult(Unit sourceUnit, Unit targetUnit, ResourceCollection resource, Tool.InteractionType interactionTypes)
        {
            CanInteractResult bestCanInteractResult = null;

            foreach (var canInteractResult in EvaluateTools(sourceUnit, targetUnit, resource, interactionTypes))
            {
                if (canInteractResult.Possible)
                {
                    return canInteractResult;
                }
                else
                {
                    // Only the first failure is kept; later failures are ignored.
                    if (bestCanInteractResult == null)
                        bestCanInteractResult = canInteractResult;
                }
            }

            if (bestCanInteractResult == null)
                bestCanInteractResult = new CanInteractResult(false, CannotInteractReason.NONE);

            return bestCanInteractResult;
        }

        public IEnumerable<T> GetActiveToolOfType<T>(Tool.InteractionType interactionTypes = Tool.InteractionType.ANY)
            where T : Tool
        {
            foreach (var tool in _activeTools)
            {
                // Tools that are not of type T are skipped.
                var toolOfType = tool as T;

                if (toolOfType == null)
                    continue;

                if ((toolOfType.InteractionTypes & interactionTypes) > 0)
                    yield return toolOfType;
            }
        }

        /// <summary>
        /// Nothing checks for duplicates, so adding the same tool twice lists it twice.
        /// </summary>
        internal void Add(Tool tool, bool active)
        {
            if (active)
                _activeTools.Add(tool);
            else
                _inactiveTools.Add(tool);
        }

        /// <summary>
        /// Matches by Type and moves only the first match. This does nothing if no tool with that
        /// name is in the source list, for example when it is already active.
        /// </summary>
        public void SetActive(string toolname, bool active)
        {
            Tool tool;

            if (active)
            {
                tool = _inactiveTools.FirstOrDefault(t => t.Type == toolname);

                if (tool != null)
                {
                    _inactiveTools.Remove(tool);
                    _activeTools.Add(tool);
                }
            }
            else
            {
                tool = _activeTools.FirstOrDefault(t => t.Type == toolname);

                if (tool != null)
                {
                    _activeTools.Remove(tool);
                    _inactiveTools.Add(tool);
                }
            }
        }

        /// <summary>
        /// Checks both directions for each list, so both added and removed tools count as a change;
        /// order within a list is ignored.
        /// </summary>
        internal bool HasChanges()
        {
            Tool tool;

            foreach (var t in _activeTools)
            {
                tool = t;

                if (!_template._activeTools.Contains(tool))
                    return true;
            }

            foreach (var t in _template._activeTools)
            {
                tool = t;

                if (!_activeTools.Contains(tool))
                    return true;
            }

            foreach (var t in _inactiveTools)
            {
                tool = t;

                if (!_template._inactiveTools.Contains(tool))
                    return true;
            }

            foreach (var t in _template._inactiveTools)
            {
                tool = t;

                if (!_inactiveTools.Contains(tool))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Writes only tools absent from the template's matching list. A tool moved from active to
        /// inactive therefore produces a single "inactive" entry, and the template's lists supply
        /// the rest on load.
        /// </summary>
        internal void SaveGameState(IGraphSerializer interactNode)
        {
            Tool tool;

            foreach (var t in _activeTools)
            {
                tool = t;

                if (!_template._activeTools.Contains(tool))
                {
                    interactNode.CreateChildNode("active")
                                .SetAttribute("tool", tool.Type);
                }
            }


            foreach (var t in _inactiveTools)
            {
                tool = t;

                if (!_template._inactiveTools.Contains(tool))
                {
                    interactNode.CreateChildNode("inactive")
                                .SetAttribute("tool", tool.Type);
                }
            }
        }

        /// <summary>
        /// A null node means nothing was saved, so the collection stays as built.
        /// </summary>
        internal void LoadGameState(IGraphSerializer interactNode)
        {
            if (interactNode == null)
                return;

            // Active entries are applied before inactive ones. Names that match no tool in the
            // source list are silently ignored by SetActive.
            foreach (var toolNode in interactNode.GetChildNodes("active"))
            {
                SetActive(toolNode.GetAttribute("tool", ""), true);
            }

            foreach (var toolNode in interactNode.GetChildNodes("inactive"))
            {
                SetActive(toolNode.GetAttribute("tool", ""), false);
            }
        }

        public IEnumerator<Tool> GetEnumerator()
        {
            // Yields active tools first, then inactive ones.
            return _activeTools.Concat(_inactiveTools).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
