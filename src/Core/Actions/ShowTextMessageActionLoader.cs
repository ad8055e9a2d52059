/*
 * ShowTextMessage asks the application's help manager to show a message by name, and its loader
 * keeps that name in a "message" attribute next to the type attribute. The action reaches the help
 * manager through GameApplication.Instance rather than through RegisterWithGame, so it holds no
 * per-game state.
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
    /// Shows the text message of that name.
    /// </summary>
    public class ShowTextMessage : Action
    {
        public string MessageName { get; set; }

        public override void Execute(IEventContext e)
        {
            GameApplication.Instance.HelpManager.ShowTextMessage(MessageName);
        }

        public override string ToString()
        {
            return "Show text message " + MessageName;
        }
    }

    public class ShowTextMessageActionLoader : ILoader<Action>
    {
        private const string TypeKey = "ShowTextMessage";

        public string Name
        {
            get { return "Show a text message"; }
        }

        public Action CreateNew()
        {
            return new ShowTextMessage();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // A missing message attribute gives the default passed here; nothing checks that a
            // message of that name exists.
            return new ShowTextMessage { MessageName = serializer.GetAttribute("message", "") };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as ShowTextMessage;
            // Another action class returns false before the node is touched.
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("message", action.MessageName);
            return true;
        }
    }
}
