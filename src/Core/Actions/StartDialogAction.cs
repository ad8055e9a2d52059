using GalsaNia.BW.Game.Core.Dialogs;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions {
	/// <summary>
	/// Starts a given dialog, that runs parallel to the regular gameplay.
	/// </summary>
	public class StartDialog : Action {
		#region Member Variables

		DialogManager _dialogs;

		#endregion

		#region Properties

		/// <summary>
		/// The name of the dialog to start.
		/// </summary>
		public string DialogName { get; set; }
			
		#endregion

		#region Public Methods

		/// <summary>
		/// Establishes the link to game subsystem.
		/// </summary>
		/// <param name="game">The current game instance.</param>
		public override void RegisterWithGame(GameInstance game) {
			base.RegisterWithGame(game);
			// Execute depends on this field, so RegisterWithGame must run before the action
			// executes.
			_dialogs = game.Dialogs;
		}

		/// <summary>
		/// Starts the dialog.
		/// </summary>
		/// <param name="e">The event context (contains the GameInstance and other information).</param>
		public override void Execute(IEventContext e) {
			// The dialog runs alongside normal play, and this call does not wait for it to finish.
			_dialogs.StartDialog(DialogName);
		}

		/// <summary>
		/// Returns a string representation of the action type.
		/// </summary>
		/// <returns>A string representation.</returns>
		public override string ToString() {
			return "Start Dialog " + DialogName;
		}

		#endregion
	}

	/// <summary>
	/// Used to save and load <see cref="StartDialog"/> actions.
	/// </summary>
	public class StartDialogActionLoader : ILoader<Action> {

		/// <summary>
		/// Loads the <see cref="StartDialog"/> action from the given XML node.
		/// </summary>
		/// <param name="serializer">The XML node to load from</param>
		/// <returns>A new <see cref="StartDialog"/> instance.</returns>
		public Action Load(IGraphSerializer serializer) {
			// Other types return null so another loader can claim the node. A missing dialog
			// attribute gives an empty name.
			if (serializer.GetAttribute("type", "") == "StartDialog") {
				StartDialog action = new StartDialog();
				action.DialogName = serializer.GetAttribute<string>("dialog", "");
				
				return action;
			}
			else
				return null;
		}

		/// <summary>
		/// Saves the given <see cref="StartDialog"/> action to the given XML node.
		/// </summary>
		/// <param name="item">The <see cref="StartDialog"/> action to save.</param>
		/// <param name="serializer">The XML node to save to.</param>
		/// <returns>True if saving was successful.</returns>
		public bool Save(Action item, IGraphSerializer serializer) {
			// The null check on the cast makes this loader decline actions of other types by
			// returning false.
			StartDialog action = item as StartDialog;
			if (action != null) {
				serializer.SetAttribute("type", "StartDialog");
				serializer.SetAttribute("dialog", action.DialogName);

				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// Creates a new instance of <see cref="StartDialog"/>.
		/// </summary>
		/// <returns>A <see cref="StartDialog"/> instance.</returns>
		public Action CreateNew() {
			return new StartDialog();
		}

		/// <summary>
		/// Gets the name of this action type.
		/// </summary>
		/// <returns>The name of this action type.</returns>
		public string Name {
			get { return "Start Dialog"; }
		}

	}
	
}
