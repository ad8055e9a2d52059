/*
 * Reads upgrade templates from a manifest node and registers each one in the shared
 * UnitUpgradeTemplates collection.
 */
using GalsaNia.BW.Game.Core.Actions;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;
using System;

namespace GalsaNia.BW.Game.Core.Units.Upgrades {
	public class UnitUpgradeTemplateLoader : IManifestLoader {
		private UnitUpgradeTemplates _unitUpgradeTemplates;

		public UnitUpgradeTemplateLoader(UnitUpgradeTemplates unitUpgradeTemplates) {
			_unitUpgradeTemplates = unitUpgradeTemplates;
		}

		public void LoadManifest(IGraphSerializer upgradesElement) {
			// Each "upgrade" child is loaded on its own. If one throws, the error is logged with
			// its name and the loop moves on to the next.
			foreach (var upgradeNode in upgradesElement.GetChildNodes("upgrade")) {
				string name = upgradeNode.GetAttribute<string>("name", null);
				try {
					var template = LoadUpgradeTemplate(upgradeNode);
					_unitUpgradeTemplates.AddTemplate(template);

				}
				catch (Exception e) {
					Logger.Log("Error Loading template " + name + System.Environment.NewLine + e.Message, LogLevel.Error);
				}
			}
		}

		private UnitUpgradeTemplate LoadUpgradeTemplate(IGraphSerializer upgradeNode) {
			string name = upgradeNode.GetAttribute<string>("name", null);
			string icon = upgradeNode.GetAttribute<string>("icon", null);
			// An upgrade with no passive attribute counts as passive.
			bool passive = upgradeNode.GetAttribute<bool>("passive", true);
			// The upgrade's "action" children become its ActionCollection.
			ActionCollection actions = ActionFactory.FromXml(upgradeNode.GetChildNodes("action"), true);
			return new UnitUpgradeTemplate(name, icon, actions, passive);
		}

	} //class
} //ns
