/*
 * Base widget factory component: every Add method adds nothing and returns 0, and each takes a
 * parent object and a position and returns a float, leaving real widgets to overriding classes. It
 * also holds a Translator that is set from outside.
 */
using UnityEngine;
using GalsaNia.BW.Game.Unity.Components;
using GalsaNia.BW.Game.Unity.Game;
using GalsaNia.BW.Game.Core.Units.Upgrades;

using GalsaNia.BW.Game.Core.I18n;

namespace GalsaNia.BW.Game.Unity.Viewmodels
{
	public class IWidgetFactory : GameComponent
	{
		private Translator _translator;
		public virtual float AddText(GameObject parent, float x, float y, string text)
		{
			return 0;
		}

		public virtual float AddHeadline(GameObject parent, float y, string headline)
		{
			return 0;
		}

		public virtual float AddUpdatePlate(GameObject parent, string name, UnitUpgradeTemplate upgrade, float x, float y)
		{
			return 0;
		}

		public virtual float AddUpdateButton(GameObject parent, string name, string upgradeTitle, string upgradeText, string upgradeIcon, float x, float y, bool alignRight, bool button, bool inactive)
		{
			return 0;
		}

		public Translator Translator {
			get => _translator;
			set => _translator = value;
		}
	}
}
