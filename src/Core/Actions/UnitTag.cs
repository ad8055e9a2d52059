/*
 * Trigger action that adds a tag to, or removes it from, the unit found under the name "unit" in
 * the event context, with a loader that stores the action and tag name as attributes.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class UnitTag : Triggers.Action
    {
        public enum UnitTagAction
        {
            Add, Remove
        }
        private string _TagName;
        public string TagName { get { return _TagName; } set { _TagName = value; } }

        /// <summary>
        /// Defaults to Add, the first enum member, when never set.
        /// </summary>
        private UnitTagAction _action;
        public UnitTagAction Action { get { return _action; } set { _action = value; } }

        public override void Execute(IEventContext context)
        {
            // The context must supply a unit under this name; with MapObjectActionContext that is
            // the unit passed at construction.
            var u = context.GetValue<Units.Unit>("unit");
            if (Action == UnitTagAction.Add)
                u.Tags.Add(TagName);
            else if (Action == UnitTagAction.Remove)
                u.Tags.Remove(TagName);
        }

        public override string ToString()
        {
            return string.Format("{0} Tag {1} at unit", Action, TagName);
        }
    }
    
    public class UnitTagActionLoader : Core.Resources.Serialization.ILoader<Triggers.Action>
    {

        public Triggers.Action Load(Resources.IGraphSerializer serializer)
        {
            if (serializer.GetAttribute("type", "") == "UnitTag")
            {
                // Enum.Parse is case-sensitive here, so only "Add" or "Remove" (or their numeric
                // values 0 and 1) parse. A missing action attribute passes null and makes it
                // throw.
                return new UnitTag()
                {
                    Action = (UnitTag.UnitTagAction)Enum.Parse(typeof(UnitTag.UnitTagAction), serializer.GetAttribute<string>("action", null)),
                    TagName = serializer.GetAttribute<string>("tag", null)
                };
            }
            return null;
        }

        public bool Save(Triggers.Action item, Resources.IGraphSerializer serializer)
        {
            // Items of any other type are left unwritten and give false.
            if (item is UnitTag)
            {
                var utag = item as UnitTag;
                serializer.SetAttribute("type", "UnitTag");
                serializer.SetAttribute("action", utag.Action);
                serializer.SetAttribute("tag", utag.TagName);
                return true;
            }
            return false;
        }

        public Triggers.Action CreateNew()
        {
            return new UnitTag();
        }

        public string Name
        {
            get
            {
                return "UnitTag";
            }
        }
    }
}
