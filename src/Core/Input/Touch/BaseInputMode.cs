/*
 * Handles touch taps on the map and builds the popup menus they open. mouseUp selects the tapped
 * hex. It then either closes an open popup, or, when the tap hit no unit, opens the standard menu.
 * lastHex keeps the previously tapped hex between calls, so a second tap on the same hex can open
 * a menu that the first tap held back. The two element builders append to an optional list, so
 * callers can chain them into one menu.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Unity.Terrain;
using Geometry2D;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.MapObjects;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.Input.Touch
{
	public class BaseInputMode : GalsaNia.BW.Game.Core.Input.BaseInputMode
	{
		/// <summary>
		/// The hex handled by the previous mouseUp. It lets a repeated tap on the same hex be told
		/// apart from a first tap.
		/// </summary>
		protected Hex lastHex = null;
		
		public BaseInputMode (Map map) : base(map)
		{
		}

		public override void mouseUp(InputManager.MouseFunction button)
		{
			if ((mouseOverHex != null)&&(button != InputManager.MouseFunction.NONE))
			{
				// The popup state is read before SelectHex runs, so whatever SelectHex does to the
				// menu does not change which branch is taken below.
				bool popupMenuOpen = false;
				if (Manager.PopupMenuOpen)
				{
					popupMenuOpen = true;
				}
				map.SelectHex(mouseOverHex);
				if (popupMenuOpen)
				{
					Manager.ClosePopupMenu();
				}
				else
				{
					if (mouseOverUnit == null)
					{
						// The menu opens only for a human current player. A tap on a hex with an
						// InfoText object, or a tap right after one, needs a second tap on the
						// same hex. Example: the first tap on such a hex gives infoTexted true and
						// lastHex different, so no menu opens; a repeat tap makes lastHex ==
						// mouseOverHex, so the menu opens.
						bool infoTexted = ((map.MapObjectLayer != null) &&
								map.MapObjectLayer[mouseOverHex].Where(obj => obj.Template.InfoText).Any());
						bool lastHexInfoTexted = (lastHex != null) && (map.MapObjectLayer != null) && map.MapObjectLayer[lastHex].Where(obj => obj.Template.InfoText).Any();
						if ((GameApplication.Instance.Game.Processor.CurrentPlayer.PlayerType == PlayerType.HUMAN) &&
						    ((lastHex == mouseOverHex) ||
						     !(infoTexted || lastHexInfoTexted)))					
						{
							List<PopupMenuElement> elements = StandardMenuElements();
							Manager.OpenPopupMenu(HexGrid.HexToWorldPos(mouseOverHex, 1.0f), elements);
						}
					}
				}

				// This is updated on every handled tap, including one that only closed the popup.
				lastHex = mouseOverHex;
			}
		}

		/// <summary>
		/// The end-turn entry is left out while any unit is busy, so the menu then has three
		/// entries instead of four.
		/// </summary>
		protected List<PopupMenuElement> StandardMenuElements(List<PopupMenuElement> elements = null)
		{
			if (elements == null) elements = new List<PopupMenuElement>();
			if (!GameApplication.Instance.Game.Units.AnyUnitsBusy)
			{
				elements.Add(new PopupMenuElement ("icon_end_round", "ingameHUD_btn_endTurn_tooltip", "EndTurn", ""));
			}
			elements.Add(new PopupMenuElement("icon_help_screen", "ingameHUD_btn_help_tooltip", "OpenWindow", "help_screen"));
			elements.Add(new PopupMenuElement("icon_mission_screen", "ingameHUD_btn_mission_tooltip", "OpenWindow", "mission_end"));
			elements.Add(new PopupMenuElement("icon_menu", "ingameHUD_btn_menu_tooltip", "OpenWindow", "ingame_menu"));
			return elements;
		}

		/// <summary>
		/// Appends previous/next unit, sleep toggle and unit info entries; the "1" and "-1"
		/// arguments give the step direction for SelectNextUnit.
		/// </summary>
		protected List<PopupMenuElement> UnitInfoElements(List<PopupMenuElement> elements = null)
		{
			if (elements == null) elements = new List<PopupMenuElement>();
			elements.Add(new PopupMenuElement("icon_next_unit", "ingameHUD_btn_next_tooltip", "SelectNextUnit", "1"));
			elements.Add(new PopupMenuElement("icon_unit_sleep", "ingameHUD_btn_map_sleepUnit_tooltip", "ToggleSleep", ""));
			elements.Add(new PopupMenuElement ("icon_last_unit", "ingameHUD_btn_prev_tooltip", "SelectNextUnit", "-1"));
			elements.Add(new PopupMenuElement("icons_info", "ingameHUD_btn_unitInfo_tooltip", "OpenUnitInfo", ""));
			return elements;
		}
	}
}
