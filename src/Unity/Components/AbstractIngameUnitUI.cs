/*
 * Base Unity component for a unit's in-game overlay. It stores the target transform, screen and
 * world positions, visibility, and a previewed attack result. Most of its virtual hooks are empty
 * here, so drawing and reacting are left to subclasses.
 */
using UnityEngine;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Unity.Components {
	public class AbstractIngameUnitUI : MonoBehaviour {
		private bool showActions;
		private bool actionsFollowMouse;
		private UnitManagerComponent unitManagerComponent;

		public bool ShowActions {
			get { return showActions; }
			set { showActions = value; }
		}

		public bool ActionsFollowMouse {
			get { return actionsFollowMouse; }
			set { actionsFollowMouse = value; }
		}

		public UnitManagerComponent UnitManagerComponent {
			get { return unitManagerComponent; }
			// Set only through SetUnitManagerComponenent, which subclasses may override.
			private set { unitManagerComponent = value; }
		}

		private UnitHUD unitHUD;
		public UnitHUD UnitHUD {
			get { return unitHUD; }
			set { unitHUD = value; }
		}

		protected Transform target;
		protected Vector3 position;
		protected bool visible;
		protected Vector3 worldPosition;
		protected AttackResult attackResult = null;

		internal void SetTarget(Transform target) {
			this.target = target;
		}

		/// <summary>
		/// Both positions are only stored here, for subclasses to use when they draw.
		/// </summary>
		public virtual void SetScreenPosition(Vector3 position, Vector3 worldPosition) {
			this.position = position;
			this.worldPosition = worldPosition;
		}

		public virtual void SetUnit(Unit unit) {
		}

		public virtual void Refresh(float dtime) {
		}

		/// <summary>
		/// The result is stored before the hook runs, so an override of UpdateAttackResultPreview
		/// can read the attackResult field.
		/// </summary>
		internal void PreviewAttackResult(AttackResult attackResult) {
			this.attackResult = attackResult;
			UpdateAttackResultPreview();
		}

		protected virtual void UpdateAttackResultPreview() {
		}

		/// <summary>
		/// Only the flag is stored. Nothing in this class acts on it.
		/// </summary>
		internal void SetVisible(bool isVisible) {
			visible = isVisible;
		}

		public virtual void AddScrollingMessage(BattleMessage message) {
		}

		public virtual void SetUnitManagerComponenent(UnitManagerComponent unitManagerComponent) {
			UnitManagerComponent = unitManagerComponent;
		}

		public virtual void UnhiglightAllActions() {
			
		}

	}
}
