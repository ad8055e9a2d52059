/*
 * Default touch mode that keeps an attack range overlay for its lifetime and hides it when the
 * mode stops; all tap handling comes from the base touch mode.
 */
using UnityEngine;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Unity.Terrain;
using Geometry2D;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Highlights;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.Input.Touch
{
	public class DefaultInputMode : BaseInputMode
	{
		private AttackRangeOverlay _attackRangeHighlight;

		public DefaultInputMode (Map map) : base(map) 
		{
			_attackRangeHighlight = new AttackRangeOverlay(map.Highlights);
		}

		public override void Stop ()
		{
			// Passing null hides any attack range still shown.
			_attackRangeHighlight.ShowAttackRange(null);
		}

		protected override void update ()
		{
			base.update ();
		}
	}
}
