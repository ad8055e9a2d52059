/*
 * StopDialog ends whichever dialog the game's dialog manager is running, and its loader saves it
 * as a node holding only the type attribute. RegisterWithGame keeps the manager so that Execute
 * can reach it later.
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
    /// Stops the running dialog.
    /// </summary>
    public class StopDialog : Action
    {
        private Dialogs.DialogManager _dialogs;

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _dialogs = game.Dialogs;
        }

        public override void Execute(IEventContext e)
        {
            // When no dialog is running, the manager's StopDialog returns at once and nothing
            // happens. Otherwise the running dialog gets Stop and the manager forgets it.
            _dialogs.StopDialog();
        }

        public override string ToString()
        {
            return "Stop the dialog";
        }
    }

    public class StopDialogActionLoader : ILoader<Action>
    {
        private const string TypeKey = "StopDialog";

        public string Name
        {
            get { return "Stop the dialog"; }
        }

        public Action CreateNew()
        {
            return new StopDialog();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // The action has no settings, so no further attributes are read or written.
            return new StopDialog();
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as StopDialog;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);

            return true;
        }
    }
}
