/*
 * Defines ResetDialog, a trigger action that resets one named dialog held by the game's dialog
 * manager. Its loader keeps the dialog name in a "dialog" attribute beside the type attribute.
 * RegisterWithGame captures the manager, and Execute later looks the dialog up by name in the
 * manager's repository.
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
    /// Sends the named dialog back to its start with all its transitions active again.
    /// </summary>
    public class ResetDialog : Action
    {
        private Dialogs.DialogManager _dialogs;

        public string DialogName { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            // Kept so that Execute, which runs later, reaches the same manager whose repository
            // LoadMap fills.
            _dialogs = game.Dialogs;
        }

        public override void Execute(IEventContext e)
        {
            // DialogName must name a loaded dialog, because the repository returns null for names
            // it does not hold.
            _dialogs.Repository.GetDialog(DialogName).Reset();
        }

        public override string ToString()
        {
            return "Reset dialog " + DialogName;
        }
    }

    public class ResetDialogActionLoader : ILoader<Action>
    {
        private const string TypeKey = "ResetDialog";

        public string Name
        {
            get { return "Reset a dialog"; }
        }

        public Action CreateNew()
        {
            return new ResetDialog();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // A node without a dialog attribute gets the default passed here instead of failing.
            return new ResetDialog { DialogName = serializer.GetAttribute("dialog", "") };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as ResetDialog;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("dialog", action.DialogName);
            return true;
        }
    }
}
