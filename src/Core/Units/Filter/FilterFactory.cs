/*
 * Converts unit filter trees to and from serializer nodes. Reading visits a node's children
 * grouped by name ("all", "any", "not", "unit", "id", "lastCreated", "belongsToSquad") and builds
 * one filter per child, recursing into the composite kinds. Writing mirrors this by grouping
 * filters by concrete type and creating one child node for each. Because both directions work in
 * fixed kind order, sibling order is not kept: filters [unit, all] are saved as all then unit, and
 * load back as [all, unit].
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Units.Filter
{
    using Resources = GalsaNia.BW.Game.Core.Resources;
    public static class FilterFactory
    {
        /// <summary>
        /// Node name for squad filters, shared by reading and writing so both sides stay in step.
        /// </summary>
        private const string TypeKeyBelongsToSquad = "belongsToSquad";
        /// <summary>
        /// Attribute that holds the squad name on a belongsToSquad node.
        /// </summary>
        private const string KeySquadName = "squadName";

        /// <summary>
        /// Returns only the first filter in kind order, so extra top-level nodes are dropped;
        /// returns null when the node has no child with a recognized name.
        /// </summary>
        public static IUnitFilter CreateUnitFilter(Resources.IGraphSerializer parent)
        {
            return createChildFilters(parent).FirstOrDefault();
        }

        /// <summary>
        /// A null filter, or one matching none of the types handled in SaveChildFilters, writes no
        /// node, because OfType skips it.
        /// </summary>
        public static void SaveIUnitFilter(Resources.IGraphSerializer parent, IUnitFilter filter)
        {
            SaveChildFilters(parent, new[] { filter });
        }

        /// <summary>
        /// Child nodes whose names are not listed here are ignored; each recognized node adds
        /// exactly one filter.
        /// </summary>
        private static List<IUnitFilter> createChildFilters(Resources.IGraphSerializer filternode)
        {
            var filters = new List<IUnitFilter>();
            foreach (var allNode in filternode.GetChildNodes("all"))
                filters.Add(createAllFilter(allNode));
            foreach (var anyNode in filternode.GetChildNodes("any"))
                filters.Add(createAnyFilter(anyNode));
            foreach (var notNode in filternode.GetChildNodes("not"))
                filters.Add(createNotFilter(notNode));
            foreach (var unitNode in filternode.GetChildNodes("unit"))
                filters.Add(createUnitFilter(unitNode));
            foreach (var idNode in filternode.GetChildNodes("id"))
                filters.Add(createId(idNode));
            // A lastCreated node carries no data, so the node itself is not read.
            foreach (var lastCreatedNode in filternode.GetChildNodes("lastCreated"))
                filters.Add(createLastCreated());
            foreach (var squadNode in filternode.GetChildNodes(TypeKeyBelongsToSquad))
                filters.Add(CreateBelongsToSquad(squadNode));
            return filters;
        }


        /// <summary>
        /// Filters are written grouped by type in the same kind order that createChildFilters reads
        /// them.
        /// </summary>
        private static void SaveChildFilters(Resources.IGraphSerializer parent, IEnumerable<IUnitFilter> children)
        {
            foreach (var each in children.OfType<MatchAll>())
                SaveMatchAll(each, parent);
            foreach (var each in children.OfType<MatchAny>())
                SaveMatchAny(each, parent);
            foreach (var each in children.OfType<NotMatch>())
                SaveNotMatch(each, parent);
            foreach (var each in children.OfType<UnitFilter>())
                SaveUnit(each, parent);
            foreach (var each in children.OfType<UnitId>())
                SaveId(each, parent);
            foreach (var each in children.OfType<LastCreated>())
                SaveLastCreated(each, parent);
            foreach (var each in children.OfType<BelongsToSquad>())
                SaveBelongsToSquad(each, parent);
        }

        private static void SaveBelongsToSquad(BelongsToSquad filter, Resources.IGraphSerializer parentSerializer)
        {
            // Only the squad name is stored; it is written as given, even when empty.
            var innerNode = parentSerializer.CreateChildNode(TypeKeyBelongsToSquad);
            innerNode.SetAttribute(KeySquadName, filter.SquadName);
        }

        private static IUnitFilter createLastCreated()
        {
            return new LastCreated();
        }

        private static void SaveLastCreated(LastCreated each, Resources.IGraphSerializer parent)
        {
            parent.CreateChildNode("lastCreated");
        }

        /// <summary>
        /// A missing squadName attribute yields an empty squad name rather than null.
        /// </summary>
        private static IUnitFilter CreateBelongsToSquad(Resources.IGraphSerializer graphSerializer)
        {
            return new Core.Units.Filter.BelongsToSquad()
            {
                SquadName = graphSerializer.GetAttribute(KeySquadName, string.Empty)
            };
        }

        private static IUnitFilter createId(Resources.IGraphSerializer idNode)
        {
            var retval = new UnitId();
            int id;
            // Text that is not an integer leaves Id at whatever value a new UnitId holds.
            if (int.TryParse(idNode.Text, out id))
                retval.Id = id;
            return retval;
        }

        private static void SaveId(UnitId unitid, Resources.IGraphSerializer parent)
        {
            var idNode = parent.CreateChildNode("id");
            // The id is stored as node text, which createId parses back.
            idNode.Text = unitid.Id.ToString();
        }

        private static IUnitFilter createUnitFilter(Resources.IGraphSerializer unitNode)
        {
            var retval = new UnitFilter();
            // Attributes are applied only when present, so an absent template or team leaves the
            // UnitFilter's own defaults in place.
            if (unitNode.HasAttribute("template"))
                retval.TemplateName = unitNode.GetAttribute("template", "");
            if (unitNode.HasAttribute("team"))
                retval.TeamId = unitNode.GetAttribute<int>("team", 0);
            return retval;
        }

        private static void SaveUnit(UnitFilter unit, Resources.IGraphSerializer parent)
        {
            var unitNode = parent.CreateChildNode("unit");
            // A team is written only when it has a value and a template only when non-empty, so
            // fields that were absent on load stay absent on save.
            if (unit.TeamId.HasValue)
                unitNode.SetAttribute("team", unit.TeamId.Value);
            if (!String.IsNullOrEmpty(unit.TemplateName))
                unitNode.SetAttribute("template", unit.TemplateName);
        }

        private static IUnitFilter createNotFilter(Resources.IGraphSerializer notNode)
        {
            // The inner filter is built with CreateUnitFilter, so only the first child of a "not"
            // node is kept; with no children, UnitFilter is null.
            return new NotMatch()
            {
                UnitFilter = CreateUnitFilter(notNode)
            };
        }

        private static void SaveNotMatch(NotMatch match, Resources.IGraphSerializer parent)
        {
            var notnode = parent.CreateChildNode("not");
            // A null inner filter produces an empty "not" node.
            SaveChildFilters(notnode, new[] { match.UnitFilter });
        }

        private static IUnitFilter createAllFilter(Resources.IGraphSerializer allNode)
        {
            // Every child of an "all" node becomes an entry in Filters, including nested
            // composites.
            return new MatchAll()
            {
                Filters = createChildFilters(allNode)
            };
        }

        private static void SaveMatchAll(MatchAll match, Resources.IGraphSerializer parent)
        {
            var allnode = parent.CreateChildNode("all");
            SaveChildFilters(allnode, match.Filters);
        }

        private static IUnitFilter createAnyFilter(Resources.IGraphSerializer anyNode)
        {
            // Every child of an "any" node becomes an entry in Filters, in kind order.
            return new MatchAny()
            {
                Filters = createChildFilters(anyNode)
            };
        }

        private static void SaveMatchAny(MatchAny match, Resources.IGraphSerializer parent)
        {
            var anynode = parent.CreateChildNode("any");
            SaveChildFilters(anynode, match.Filters);
        }
    }
}
