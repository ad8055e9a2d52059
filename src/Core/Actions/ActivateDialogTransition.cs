/*
 * Changes whether one transition of a dialog node is active when the action runs. It uses the
 * dialog manager that RegisterWithGame stores, so registration must happen before Execute.
 */
using System.Linq;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Dialogs;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions
{
	public class ActivateDialogTransition : Action
	{
		private DialogManager _dialogs;

		public string DialogName { get; set; }
		public string NodeName { get; set; }
		public int TransitionId { get; set; }
		public bool Active { get; set; }

		#region Overrides
			
		public override void RegisterWithGame (Game.GameInstance game)
		{
			base.RegisterWithGame (game);

			_dialogs = game.Dialogs;
		}

		public override void Execute (IEventContext e)
		{
			if (_dialogs == null) 
				Logger.Log ("_dialogs == null", LogLevel.Log);
			// Get the named dialog, or the one that is running
			var dialog = (
				string.IsNullOrEmpty (DialogName) 
				? _dialogs.CurrentDialog
				: _dialogs.Repository.GetDialog (DialogName)
			);

			// An empty or null NodeName picks the dialog's current node, in the same way an empty
			// DialogName picks the running dialog above.
			var node = (
				string.IsNullOrEmpty (NodeName)
				? dialog.CurrentNode
				: dialog.GetNode (NodeName)
			);

			// Only the first transition whose Id equals TransitionId is changed; if no transition
			// matches, the action does nothing.
			var t = node.Transitions.FirstOrDefault (trans => trans.Id == TransitionId);

			if (t != null)
				t.Active = Active;
		}

		public override string ToString()
		{
			return string.Format ("Activate Dialog Transition of {0}", DialogName);
		}

		#endregion
	}
}
