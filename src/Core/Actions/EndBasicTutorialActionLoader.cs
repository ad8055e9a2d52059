/*
 * Defines EndBasicTutorial, a trigger action with no settings, and its loader. It does not
 * override RegisterWithGame: Execute calls the application-wide HelpManager through
 * GameApplication.Instance rather than anything held by the game.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{

    /// <summary>
    /// Ends the basic tutorial.
    /// </summary>
    public class EndBasicTutorial : Action
    {
        public override void Execute(IEventContext e)
        {
            GameApplication.Instance.HelpManager.EndBasicTutorial();
        }

        public override string ToString()
        {
            return "End the basic tutorial";
        }
    }

    public class EndBasicTutorialActionLoader : ILoader<Action>
    {
        private const string TypeKey = "EndBasicTutorial";

        public string Name
        {
            get { return "End the basic tutorial"; }
        }

        public Action CreateNew()
        {
            return new EndBasicTutorial();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // The node has no attributes apart from "type", so there is nothing else to read.
            return new EndBasicTutorial();
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as EndBasicTutorial;
            if (action == null)
                return false;
            // Only the type marker is written. Load needs nothing more to rebuild the action.
            serializer.SetAttribute("type", TypeKey);

            return true;
        }
    }
}
