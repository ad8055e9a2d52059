/*
 * Spawns a floating text label for a battle message from the floatingText prefab.
 */
using UnityEngine;
using GalsaNia.BW.Game.Unity.Behaviours;

namespace GalsaNia.BW.Game.Unity.Components 
{
  public class ScrollingMessageComponent : GameComponent 
  {
    public GameObject floatingText;

    public override bool InitializeComponent()
    {
      return base.InitializeComponent();
    }

		/// <summary>
		/// The prefab needs a component named FloatingText that implements IFloatingText; otherwise
		/// the as-cast yields null and Awake throws. The calls run in the order Awake, SpawnAt,
		/// Init.
		/// </summary>
		public void CreateMessageLabel(BattleMessage message, Vector3 anchor)
		{
			GameObject newFloatingTextObj = Instantiate(floatingText) as GameObject;
			IFloatingText newFloatingText = newFloatingTextObj.GetComponent("FloatingText") as IFloatingText;
			newFloatingText.Awake();
			newFloatingText.SpawnAt(this.gameObject.transform, anchor);
			newFloatingText.Init(message.Text, message.Color);
		}
  }
}
