/*
 * A set of string tags that raises events on real changes, offers include and exclude matching,
 * and serializes itself relative to an optional template list. Deserialize applies tag nodes as
 * additions or removals, filtered by a self flag. SaveTags writes only the difference from the
 * template: tags added beyond it, plus template tags now missing, marked with remove. Loading the
 * template and then applying the saved difference rebuilds the same set.
 */
using GalsaNia.BW.Game.Core.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Units
{
    public class TagEventArgs : EventArgs
    {
        public String Tag;
        public TagEventArgs(String tag)
        {
            this.Tag = tag;
        }
    }

    public class TagCollection
    {
        /// <summary>
        /// Current tags; as a set, each tag appears at most once.
        /// </summary>
        private HashSet<String> content = new HashSet<string>();
        /// <summary>
        /// List passed at construction and held by reference, so later changes to that list change
        /// what SaveTags treats as the baseline.
        /// </summary>
        private List<String> _template;

        /// <summary>
        /// Custom accessors forward subscriptions to a private delegate, which Add invokes
        /// directly.
        /// </summary>
        public event EventHandler<TagEventArgs> TagAdded
        {
            add
            {
                TagAddedInvoker += value;
            }
            remove
            {
                TagAddedInvoker -= value;
            }
        }

        private EventHandler<TagEventArgs> TagAddedInvoker;

        public event EventHandler<TagEventArgs> TagRemoved
        {
            add
            {
                TagRemovedInvoker += value;
            }
            remove
            {
                TagRemovedInvoker -= value;
            }
        }

        private EventHandler<TagEventArgs> TagRemovedInvoker;

        public TagCollection()
        {

        }

        /// <summary>
        /// Duplicate entries collapse in the set, and a null list makes the HashSet constructor
        /// throw.
        /// </summary>
        public TagCollection(List<String> list)
        {
            this.content = new HashSet<string>(list);
            this._template = list;
        }

        /// <summary>
        /// The event fires only when the tag was not already present.
        /// </summary>
        public bool Add(String tag)
        {
            var retval = content.Add(tag);
            if (retval && this.TagAddedInvoker != null)
                this.TagAddedInvoker(this, new TagEventArgs(tag));
            return retval;
        }

        /// <summary>
        /// The event fires only when the tag was actually present.
        /// </summary>
        public bool Remove(String tag)
        {
            var retval = content.Remove(tag);
            if (retval && TagRemovedInvoker != null)
                TagRemovedInvoker(this, new TagEventArgs(tag));
            return retval;
        }

        public bool Has(String tag)
        {
            return content.Contains(tag);
        }

        /// <summary>
        /// True if any tag of this collection is also in otherTags; an empty collection yields
        /// false.
        /// </summary>
        internal bool HasAny(TagCollection otherTags)
        {
            return content.Any(tag => otherTags.Contains(tag));
        }

        public bool Contains(String tag)
        {
            return content.Contains(tag);
        }

        /// <summary>
        /// Returns the Number of strings in this collection
        /// </summary>
        public int Count
        {
            get { return this.content.Count; }
        }

        /// <summary>
        /// Null or empty filters pass. Example: with tags {a}, include {b, a} and exclude {c} give
        /// true, but exclude {a} gives false.
        /// </summary>
        internal bool AreMatching(TagCollection includeTags, TagCollection excludeTags)
        {
            var include = true;
            var exclude = true;
            
            if (includeTags != null && includeTags.Count > 0)
            {
                include = this.HasAny(includeTags);
            }
            if (excludeTags != null && excludeTags.Count > 0)
            {
                exclude = !this.HasAny(excludeTags);
            }
            return include && exclude;
        }

        /// <summary>
        /// Returns null instead of an empty collection, which AreMatching then treats as no
        /// restriction.
        /// </summary>
        public static TagCollection LoadTags(Core.Resources.IGraphSerializer parentNode, String tagName, bool self)
        {
            var t = new TagCollection();
            t.Deserialize(parentNode, tagName, self);
            if (t.Count <= 0)
                return null;
            return t;
        }

        /// <summary>
        /// Nodes with no tag, or with a self flag that differs from the one requested, are skipped.
        /// Nodes are applied in order, so a later remove node undoes an earlier add.
        /// </summary>
        public void Deserialize(Core.Resources.IGraphSerializer parentNode, String tagName, bool self)
        {
            foreach (var node in parentNode.GetChildNodes(tagName))
            {
                var tag = node.GetAttribute("tag", "");
                var _self = node.GetAttribute("self", false);
                if (String.IsNullOrEmpty(tag))
                    continue;
                if (_self != self)
                    continue;
                if (node.GetAttribute("remove", false))
                {
                    if (this.Contains(tag))
                        this.Remove(tag);
                }
                else
                    this.Add(tag);
            }
        }

        /// <summary>
        /// Every tag is followed by ", ", including the last one; an empty set gives an empty
        /// string.
        /// </summary>
        public override string ToString()
        {
            String retval = "";
            foreach (var s in content)
                retval += s + ", ";

            return retval;
        }

        /// <summary>
        /// Example: with template [a, b] and content {b, c}, this writes c as a plain tag node and
        /// a as a node with remove set.
        /// </summary>
        public void SaveTags(Core.Resources.IGraphSerializer parentNode, String tagName, bool self)
        {
            foreach (var t in this.content)
            {
                if (this._template == null || !this._template.Contains(t))
                {
                    var tagNode = parentNode.CreateChildNode(tagName);
                    tagNode.SetAttribute("tag", t);
                    if (self)
                        tagNode.SetAttribute("self", true);
                }
            }
            if (this._template != null)
            {
                foreach (var t in this._template)
                {
                    if (!this.Contains(t))
                    {
                        var tagNode = parentNode.CreateChildNode(tagName);
                        tagNode.SetAttribute("tag", t);
                        if (self)
                            tagNode.SetAttribute("self", true);
                        tagNode.SetAttribute("remove", true);
                    }
                }
            }
        }
    }
}
