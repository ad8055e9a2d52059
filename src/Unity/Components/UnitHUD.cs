using System;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class UnitHUD : UnityEngine.MonoBehaviour
    {
        public UnityEngine.Texture2D HUDTexture { get; set; }
        public float scale { get; set; }
        public UnityEngine.Transform HUDAnchor { get; set; }
        public bool ShowActions { get; set; }
        public AbstractIngameUnitUI IngameUI { get; set; }

        public void AddScrollingMessage(BattleMessage battleMessage) { throw new NotImplementedException(); }

        public void PreviewAttackResult(Core.Units.AttackResult attackResult) { throw new NotImplementedException(); }

        public void SetIngameUnitUI(AbstractIngameUnitUI inGameUI) { throw new NotImplementedException(); }

        public void setUnit(Core.Units.Unit unit) { throw new NotImplementedException(); }

        public void SetVisible(bool v) { throw new NotImplementedException(); }
    }
}
