using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions {
	/// <summary>
	/// Responsible for serializing and deserializing all the different action types
	/// </summary>
	public class ActionFactory {
		#region Member Variables

		/// <summary>
		/// Static and shared by every caller. It holds the collection of the game last passed to
		/// RegisterWithGame.
		/// </summary>
		private static LoaderCollection<Action> loaders;

		/// <summary>
		/// Kept so FromXml can register loaded actions when asked.
		/// </summary>
		private static GameInstance _gameInstance;
		
		#endregion

		#region Properties

		/// <summary>
		/// Gets a collection of the different action types.
		/// </summary>
		public static LoaderCollection<Action> Loaders {
			get { return loaders; }
		}
		
		#endregion

		#region Public Methods

		/// <summary>
		/// Used to register all different action types with the game instance.
		/// </summary>
		/// <param name="gameInstance">The game instance to register the actions with.</param>
		static internal void RegisterWithGame(GameInstance gameInstance) {
			// This must run before any FromXml or Save call, since both use the static fields set
			// here.
			_gameInstance = gameInstance;

			// This is the game's own collection, so the loaders added below also fill
			// gameInstance.ActionLoaders.
			loaders = gameInstance.ActionLoaders;
			loaders.AddLoader(new PlaceInventoryUnitActionLoader());
			loaders.AddLoader(new HealUnitActionLoader());
			loaders.AddLoader(new UnitResourceActionLoader());
			loaders.AddLoader(new RemoveMapObjectActionLoader());
			loaders.AddLoader(new UnitAuraActionLoader());
			loaders.AddLoader(new UnitTagActionLoader());
			loaders.AddLoader(new ChangeUnitActionActionLoader());
			loaders.AddLoader(new UnlockTutorialActionLoader());
			loaders.AddLoader(new ActivateSquadActionLoader());
			loaders.AddLoader(new ChangeTeamActionLoader());
			loaders.AddLoader(new ActivateUnitToolActionLoader());
			loaders.AddLoader(new ActivateDialogTransitionActionLoader());
			loaders.AddLoader(new SetSquadOperationAreaActionLoader());
			loaders.AddLoader(new SetSquadMissionActionLoader());
			loaders.AddLoader(new StartDialogActionLoader());
			loaders.AddLoader(new StopDialogActionLoader());
			loaders.AddLoader(new SetMissionTargetStateActionLoader());
			loaders.AddLoader(new PlaceUnitActionLoader());
			loaders.AddLoader(new FocusFieldActionLoader());
			loaders.AddLoader(new SpawnUnitActionLoader());
			loaders.AddLoader(new AddVariableActionLoader());
			loaders.AddLoader(new PlaceBeaconActionLoader());
			loaders.AddLoader(new DialogCharacterActionLoader());
			loaders.AddLoader(new RemoveUnitFromMapActionLoader());
			loaders.AddLoader(new EndMissionActionLoader());
			loaders.AddLoader(new SetVariableActionLoader());
			loaders.AddLoader(new EndBasicTutorialActionLoader());
			loaders.AddLoader(new NamedEventActionLoader());
			loaders.AddLoader(new ChangeSquadActionLoader());
			loaders.AddLoader(new OrbitalDropUnitsActionLoader());
			loaders.AddLoader(new OrbitalExtractUnitsActionLoader());
			loaders.AddLoader(new ChangeGroundActionLoader());
			loaders.AddLoader(new ResetDialogActionLoader());
			loaders.AddLoader(new ChangeResourceIncomeActionLoader());
			loaders.AddLoader(new SpawnMapObjectLoader());
			loaders.AddLoader(new ShowTextMessageActionLoader());
			loaders.AddLoader(new SetStreetLoader());
		}

		/// <summary>
		/// Creates an action from a given <see cref="IGraphSerializer"/> instance.
		/// </summary>
		/// <param name="actionNode">The serializer to read the action from.</param>
		/// <returns>An Action instance, or null if no action type was found.</returns>
		static private Action FromXml(IGraphSerializer actionNode) {
			return loaders.Load(actionNode);
		}

		/// <summary>
		/// Creates an <see cref="ActionCollection"/> from a given list of <see cref="IGraphSerializer"/> nodes.
		/// </summary>
		/// <param name="actionNodes">An enumeration of the action nodes.</param>
		/// <param name="registerWithGame">Specify true if the created actions should be registered with the game.</param>
		/// <returns>The loaded action collection instance, or null if no actions were loaded.</returns>
		static public ActionCollection FromXml(IEnumerable<IGraphSerializer> actionNodes, bool registerWithGame) {
			// Returns null only when there are no nodes at all. The collection is created at the
			// first node, so nodes that no loader recognises leave an empty collection, not null.
			ActionCollection collection = null;

			foreach (var actionNode in actionNodes) {
				if (collection == null)
					collection = new ActionCollection();
				Action action = FromXml(actionNode);
				if (action != null)
					collection.Add(action);
			}
			// Registration starts only after every node has been loaded. It uses the game from the
			// last RegisterWithGame call.
			if (collection != null && registerWithGame) {
				foreach (var action in collection) {
					action.RegisterWithGame(_gameInstance);
				}
			}

			return collection;
		}

		/// <summary>
		/// Saves an action collection to the given parent node.
		/// </summary>
		/// <param name="collection">The collection to save.</param>
		/// <param name="parentNode">The parent node to save to:</param>
		static public void Save(ActionCollection collection, IGraphSerializer parentNode) {
			// A null collection writes no nodes, which matches FromXml returning null when there
			// are no nodes.
			if (collection == null)
				return;
			foreach (Action action in collection) {
				// Each action gets its own "action" child, and the loader that claims the action
				// fills in its type and fields.
				IGraphSerializer actionNode = parentNode.CreateChildNode("action");
				Save(action, actionNode);
			}
		}

		/// <summary>
		/// Saves an action to the given node.
		/// </summary>
		/// <param name="action">The action to save.</param>
		/// <param name="actionNode">The node to save to.</param>
		static public void Save(Action action, IGraphSerializer actionNode) {
			loaders.Save(action, actionNode);
		}
		
		#endregion
	}
}
