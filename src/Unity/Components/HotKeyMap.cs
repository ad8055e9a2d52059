using System;
using UnityEngine;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Unity.Components
{
	#region class HotKeyMap
	/// <summary>
	/// This class contains the definition for the keys that are used in the game.
	/// </summary>
	public class HotKeyMap
	{
		#region Enumerators

		/// <summary>
		/// This enumerator is used in several places and is used to provide a selection of general schemes for the mouse button layout.
		/// </summary>
		public enum InputScheme
		{
			/// <summary>
			/// Only uses the left mouse button.
			/// </summary>
			LeftButtonOnly,

			/// <summary>
			/// Uses both the left and right buttons.
			/// </summary>
			LeftAndRight
		}

		#endregion

		#region Type Definitions

		/// <summary>
		/// This key toggles the grid on the map.
		/// </summary>
		public const string TOGGLE_GRID = "toggleGrid";

		/// <summary>
		/// This key toggles the unit highlights instantly. Might be released after toggling.
		/// </summary>
		public const string SHOW_UNIT_HIGHLIGHTS = "showUnitHighlights";

		/// <summary>
		/// Toggles the unit highlights. This control shows or hides them until the key is pressed again.
		/// </summary>
		public const string TOGGLE_UNIT_HIGHLIGHTS = "toggleUnitHighlights";

		/// <summary>
		/// Toggles the tactical view in the game.
		/// </summary>
		public const string TOGGLE_TACTICAL_VIEW = "toggleTacticalView";

		/// <summary>
		/// Displays the movement and weapon ranges (if applicable) of the currently selected unit.
		/// </summary>
		public const string SHOW_UNIT_RANGES = "showUnitRanges";

		/// <summary>
		/// Selects the next unit that can perform actions and waits for visible units to perform their actions.
		/// </summary>
		public const string SELECT_NEXT_UNIT = "selectNextUnit";

		/// <summary>
		/// Creates a quick save at the save slot reserved for it.
		/// </summary>
		public const string CREATE_QUICK_SAVE = "createQuickSave";

		/// <summary>
		/// Loads the last active save at all times. Helpful for expectation testing.
		/// </summary>
		public const string LOAD_QUICK_SAVE = "loadQuickSave";

		/// <summary>
		/// If hotseat is allowed this button will deploy the best support unit in resource range of the currently active unit for the hotseat.
		/// </summary>
		public const string DEPLOY_SUPPORT = "deploySupport";
		
		/// <summary>
		/// Toggles godmode
		/// </summary>
		public const string TOGGLE_GODMODE = "toggleGodmode";

		/// <summary>
		/// Toggles unit sleeping
		/// </summary>
		public const string TOGGLE_UNIT_SLEEPING = "toggleUnitSleeping";

		/// <summary>
		/// This key moves the camera "up" or "forward" on the map (it is the direction you look at as player at the bottom). It is triggered repeatedly as long as you hold it down.
		/// </summary>
		public const string CAMERA_UP = "cameraUp";

		/// <summary>
		/// This key moves the camera "down" or "back" on the map (it is the direction you look at as player towards the latest support unit). It is triggered repeatedly as long as you hold it down.
		/// </summary>
		public const string CAMERA_DOWN = "cameraDown";

		/// <summary>
		/// This key moves the camera "left" on the map (it is from the players view). It is triggered repeatedly as long as you hold it down.
		/// </summary>
		public const string CAMERA_LEFT = "cameraLeft";

		/// <summary>
		/// This key moves the camera "right" on the map (it is from the players view). It is triggered repeatedly as long as you hold it down.
		/// </summary>
		public const string CAMERA_RIGHT = "cameraRight";

		/// <summary>
		/// Ends the turn by telling every active perspective to end their turn.
		/// </summary>
		public const string END_TURN = "endTurn";

		#endregion

		#region Methods (static)

		/// <summary>
		/// Initializes the settings manager with the default key bindings.
		/// </summary>
		/// <param name="settings"></param>
		public static void InitSettings(SettingsManager settings)
		{
			// bind controls to the settings map
			settings.InitEnum<KeyCode>(TOGGLE_GRID, "Controls", KeyCode.G);
			// Space and F drive the same highlights, one only while held and one as a lasting
			// toggle, so keeping them on different keys keeps the two behaviours apart.
			settings.InitEnum<KeyCode>(SHOW_UNIT_HIGHLIGHTS, "Controls", KeyCode.Space);
			settings.InitEnum<KeyCode>(TOGGLE_UNIT_HIGHLIGHTS, "Controls", KeyCode.F);
			settings.InitEnum<KeyCode>(TOGGLE_TACTICAL_VIEW,"Controls", KeyCode.M);
			// LeftAlt is a modifier key, so ranges show while it is held rather than toggling.
			settings.InitEnum<KeyCode>(SHOW_UNIT_RANGES, "Controls", KeyCode.LeftAlt);
			settings.InitEnum<KeyCode>(SELECT_NEXT_UNIT, "Controls", KeyCode.Tab);
			// F5 saves and F6 loads the slot next to it, which keeps the pair together for quick
			// testing.
			settings.InitEnum<KeyCode>(CREATE_QUICK_SAVE, "Controls", KeyCode.F5);
			settings.InitEnum<KeyCode>(LOAD_QUICK_SAVE, "Controls", KeyCode.F6);
			settings.InitEnum<KeyCode>(DEPLOY_SUPPORT, "Controls", KeyCode.H);
			// S sits next to the movement keys but the camera is bound to the arrows below, so it
			// does not collide with any camera binding here.
			settings.InitEnum<KeyCode>(TOGGLE_UNIT_SLEEPING, "Controls", KeyCode.S);
			// The four arrow keys map one to one onto the camera directions from the player's
			// view, so swapping two of them mirrors the panning.
			settings.InitEnum<KeyCode>(CAMERA_UP, "Controls", KeyCode.UpArrow);
			settings.InitEnum<KeyCode>(CAMERA_DOWN, "Controls", KeyCode.DownArrow);
			settings.InitEnum<KeyCode>(CAMERA_LEFT, "Controls", KeyCode.LeftArrow);
			settings.InitEnum<KeyCode>(CAMERA_RIGHT, "Controls", KeyCode.RightArrow);
			// All keys share the "Controls" section, so a key name is the only thing telling two
			// bindings apart and each constant must stay unique.
			settings.InitEnum<KeyCode>(END_TURN, "Controls", KeyCode.Return);
		}

		#endregion
	}
	#endregion
}
