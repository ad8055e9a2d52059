/*
 * Tracks a unit's per-turn actions and its sleep flag, and raises events when they change. The
 * constructor builds one Action per template, in template order, so an action's index ties it to
 * its template for the whole module lifetime. Init hooks sleep orders into the module container.
 * TurnEnded cools actions down, and UseAction or UseAllActions put them back on cooldown. Ready
 * checks go through Action.IsReady. Save and load write only actions that differ from a fresh
 * start, keyed by that index. The load side relies on the template array being the same as when
 * the state was saved.
 */
using System.Collections.Generic;
using System.Linq;

using System;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using EventArgs = System.EventArgs;

namespace GalsaNia.BW.Game.Core.Units.Modules {
	public class ActionModule : Module, IGameProcessorListener, IGamestateListener {
		private EventHandler<EventArgs> ActionRefreshedInvoker;
		public event EventHandler<EventArgs> ActionRefreshed { add { ActionRefreshedInvoker += value; } remove { ActionRefreshedInvoker -= value; } }
		private EventHandler<EventArgs> ActionUsedInvoker;
		public event EventHandler<EventArgs> ActionUsed { add { ActionUsedInvoker += value; } remove { ActionUsedInvoker -= value; } }
		private EventHandler<EventArgs> SleepToggledInvoker;
		public event EventHandler<EventArgs> SleepToggled { add { SleepToggledInvoker += value; } remove { SleepToggledInvoker -= value; } }

		private ActionTemplate[] _actionTemplates;
		private Action[] _actions;
		public Action[] Actions { get { return _actions; } private set { _actions = value; } }
		private bool _isSleeping;
		public bool IsSleeping { get { return _isSleeping; } private set { _isSleeping = value; } }

		/// <summary>
		/// Every action starts with Cooldown 1 and CooldownLeft 0, whatever its template says. With
		/// Cooldown 1, an action used in one turn gets CooldownLeft 1, and the next TurnEnded
		/// brings it back to 0.
		/// </summary>
		public ActionModule(ActionTemplate[] actionTemplates) {
			this._actionTemplates = actionTemplates;

			Action[] actions = new Action[actionTemplates.Length];
			int i = 0;
			foreach(var template in actionTemplates) {
				Action action = new Action();
				action.Type = template.Type;
				action.Cooldown = 1;
				action.CooldownLeft = 0;
				actions [i] = action;
				i++;
			}
			this.Actions = actions;
		}

		public override void Init(IModuleContainer moduleContainer) {
			base.Init(moduleContainer);
			// After this registration, each SleepOrder for the unit runs ExecuteSleepOrder.
			moduleContainer.RegisterCallback<SleepOrder>(ExecuteSleepOrder);
		}

		private bool ExecuteSleepOrder(SleepOrder order){
			// This is a toggle, not a set, so a second sleep order wakes the unit again.
			IsSleeping = !IsSleeping;
			if (SleepToggledInvoker != null) {
				SleepToggledInvoker(this, new EventArgs());
			}
			return true;
		}

		/// <summary>
		/// Raises SleepToggled every time it is called, even when the unit was already awake,
		/// because both use methods call it first.
		/// </summary>
		private void WakeUp(){
			IsSleeping = false;
			if (SleepToggledInvoker != null) {
				SleepToggledInvoker(this, new EventArgs());
			}
		}

		public void TurnStarted(Player player, bool isRestart){}
		/// <summary>
		/// Sleep ends at the end of the owner's turn. The cooldowns then drop by one through
		/// RefreshActions.
		/// </summary>
		public void TurnEnded(Player player){ 
			IsSleeping = false;
			RefreshActions ();
		}

		private void RefreshActions() {
			foreach (var action in Actions) {
				// The guard keeps CooldownLeft from going below 0.
				if (action.CooldownLeft > 0)
					action.CooldownLeft--;
			}
			
			if (ActionRefreshedInvoker != null)
				ActionRefreshedInvoker(this, new EventArgs());
		}


		/// <summary>
		/// A sleeping unit is never active, even if it has ready actions.
		/// </summary>
		public bool IsActive() {
			if (IsSleeping) {
				return false;
			}
			foreach (var action in Actions) {
				if (action.IsReady())
					return true;
			}
			return false;
		}

		public IEnumerable<Action> AvailableActions
		{
			get
			{
				// The Where query is lazy, so readiness is checked when the caller enumerates, not
				// when the property is read.
				return Actions.Where(action => action.IsReady());
			}
		}

		public bool HasAction(ActionType type) {
			foreach (var action in Actions) {
				// A ready Joker counts as a match for any requested type.
				if ((action.Type == type || action.Type == ActionType.Joker) && action.IsReady())
					return true;
			}
			return false;
		}
		/// <summary>
		/// Prefers the first ready action of the exact type. A Joker is kept only while nothing
		/// better is found, and a later exact match replaces it. Example: ready [Joker, Move] asked
		/// for Move gives Move, and asked for Attack gives the Joker. Returns null if nothing fits.
		/// </summary>
		public Action GetBestActionForType(ActionType type) {
			Action best = null;
			foreach (var action in Actions) {
				if (action.IsReady()) {
					if (action.Type == type && (best == null || best.Type == ActionType.Joker)) {
						best = action;
					} else if (action.Type == ActionType.Joker && (best == null)) {
						best = action;
					}
				}
			}
			return best;
		}

		public void UseAllActions() {
			WakeUp();
			foreach (var action in Actions)
				action.CooldownLeft = action.Cooldown;
			if (ActionUsedInvoker != null)
				ActionUsedInvoker(this, EventArgs.Empty);
		}

		public Action UseAction(ActionType type) {
			// The unit wakes even when no action is found and null is returned. ActionUsed fires
			// only on success.
			WakeUp();
			Action actionToUse = GetBestActionForType(type);
			if (actionToUse != null) {
				actionToUse.CooldownLeft = actionToUse.Cooldown;
				if (ActionUsedInvoker != null)
					ActionUsedInvoker(this, EventArgs.Empty);
				return actionToUse;
			}
			return null;
		}

		public void LoadGameState(IGraphSerializer unitNode) {
			IGraphSerializer actionNode = unitNode.GetChildNode("action");
			if (actionNode != null) {
				foreach (var singleAction in actionNode.GetChildNodes("action")) {
					// A missing idx falls back to 0 and a missing type to the template's type.
					// Actions not listed in the node keep their current state.
					int idx = singleAction.GetAttribute<int>("idx", 0);
					int cooldown = singleAction.GetAttribute<int>("cd", 0);
					ActionType type = singleAction.GetAttribute<ActionType>("type", _actionTemplates[idx].Type);
					Actions[idx].CooldownLeft = cooldown;
					Actions[idx].Type = type;
				}
			}
		}

		public void SaveGameState(IGraphSerializer unitNode) {
			IGraphSerializer actionNode = unitNode.CreateChildNode("action");
			for (int i = 0; i < Actions.Length; i++) {
				// Only actions that are on cooldown or have a changed type are written. An action
				// with CooldownLeft 0 and its template type leaves no entry.
				if (Actions[i].CooldownLeft != 0 || _actionTemplates[i].Type != Actions[i].Type) {
					IGraphSerializer singleAction = actionNode.CreateChildNode("action");
					singleAction.SetAttribute("cd", Actions[i].CooldownLeft);
					singleAction.SetAttribute("idx", i);
					singleAction.SetAttribute("type", Actions[i].Type);
				}
			}
		}

		/// <summary>
		/// Changes only the first action of type from. Nothing happens if there is none.
		/// </summary>
		internal void ChangeAction(ActionType from, ActionType to) {
			foreach(var action in Actions) {
				if(action.Type == from) {
					action.Type = to;
					break;
				}
			}
		}
	}
}
