/*
 * Keeps the unit, its visibility and the action flag in fields, so that a UI attached later
 * through SetIngameUnitUI starts with the current state. Until a UI is attached, the setters only
 * store their values and attack previews are dropped.
 */
using GalsaNia.BW.Game.Core;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// The unit's HUD: hands the unit, its visibility, the action display, attack previews and
    /// battle messages on to the in-game unit UI. Without one, battle messages float up from the
    /// HUD anchor through the ScrollingMessageComponent.
    /// </summary>
    public class UnitHUD : MonoBehaviour
    {
        private Core.Units.Unit _unit;
        private bool _showActions;
        private bool _visible;

        public Texture2D HUDTexture { get; set; }
        public float scale { get; set; }
        public Transform HUDAnchor { get; set; }
        public AbstractIngameUnitUI IngameUI { get; private set; }

        public bool ShowActions
        {
            get { return _showActions; }
            set
            {
                _showActions = value;
                if (IngameUI != null) IngameUI.ShowActions = value;
            }
        }

        /// <summary>
        /// A message goes to the unit UI when one is attached. Otherwise the scroller places it at
        /// the HUD anchor, or at the message's own position when no anchor is set, and nothing is
        /// shown when no ScrollingMessageComponent exists.
        /// </summary>
        public void AddScrollingMessage(BattleMessage battleMessage)
        {
            if (IngameUI != null)
            {
                IngameUI.AddScrollingMessage(battleMessage);
                return;
            }
            var scroller = GameApplication.Instance.Components.Find<ScrollingMessageComponent>();
            if (scroller != null)
                scroller.CreateMessageLabel(battleMessage, HUDAnchor != null ? HUDAnchor.position : battleMessage.Position);
        }

        public void PreviewAttackResult(Core.Units.AttackResult attackResult)
        {
            if (IngameUI != null) IngameUI.PreviewAttackResult(attackResult);
        }

        /// <summary>
        /// Links the UI and the HUD both ways, then replays the stored action flag, unit and
        /// visibility onto the new UI, in that order.
        /// </summary>
        public void SetIngameUnitUI(AbstractIngameUnitUI inGameUI)
        {
            IngameUI = inGameUI;
            inGameUI.UnitHUD = this;
            inGameUI.ShowActions = _showActions;
            inGameUI.SetUnit(_unit);
            inGameUI.SetVisible(_visible);
        }

        public void setUnit(Core.Units.Unit unit)
        {
            _unit = unit;
            if (IngameUI != null) IngameUI.SetUnit(unit);
        }

        public void SetVisible(bool visible)
        {
            _visible = visible;
            if (IngameUI != null) IngameUI.SetVisible(visible);
        }
    }
}
