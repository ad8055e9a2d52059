/*
 * Defines the DialogCharacter trigger action and its loader. Execute picks a dialog: the dialog
 * manager's CurrentDialog when DialogName is null or empty, otherwise the repository's dialog with
 * that name. It then either adds Character at Index or removes it. The loader keeps all four
 * properties as attributes, with the same keys in Load and Save.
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
    /// Shows a character in the named dialog (the running one when no name is given), or with
    /// Remove hides it.
    /// </summary>
    public class DialogCharacter : Action
    {
        private Dialogs.DialogManager _dialogs;

        public string DialogName { get; set; }
        public string Character { get; set; }
        public int Index { get; set; }
        public bool Remove { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _dialogs = game.Dialogs;
        }

        public override void Execute(IEventContext e)
        {
            // An empty name means the dialog running at the time the action executes, not a dialog
            // fixed when the action was loaded.
            Dialogs.Dialog dialog = string.IsNullOrEmpty(DialogName) ? _dialogs.CurrentDialog : _dialogs.Repository.GetDialog(DialogName);
            // With Remove set, Index is ignored and only the character name counts.
            if (Remove)
                dialog.RemoveCharacter(Character);
            else
                dialog.AddCharacter(Character, Index);
        }

        public override string ToString()
        {
            // Gives, for example, "Add character X" or "Remove character X", depending on Remove.
            return string.Format("{0} character {1}", Remove ? "Remove" : "Add", Character);
        }
    }

    public class DialogCharacterActionLoader : ILoader<Action>
    {
        private const string TypeKey = "DialogCharacter";

        public string Name
        {
            get { return "Set a dialog character"; }
        }

        public Action CreateNew()
        {
            return new DialogCharacter();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // A missing "index" becomes -1 and a missing "remove" becomes false, so a node with
            // only a character name adds that character at index -1.
            return new DialogCharacter
            {
                DialogName = serializer.GetAttribute("dialog", ""),
                Character = serializer.GetAttribute("character", ""),
                Index = serializer.GetAttribute<int>("index", -1),
                Remove = serializer.GetAttribute<bool>("remove", false)
            };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as DialogCharacter;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            serializer.SetAttribute("dialog", action.DialogName);
            serializer.SetAttribute("character", action.Character);
            serializer.SetAttribute("index", action.Index);
            serializer.SetAttribute("remove", action.Remove);
            return true;
        }
    }
}
