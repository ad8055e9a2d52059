/*
 * Event payload carrying one read-only flag, fixed by its constructor.
 */
using System;

namespace GalsaNia.BW.Game.Unity.Components
{
	public class TacticalViewToggledEventArgs : EventArgs
	{
		public readonly bool active;
		
		public TacticalViewToggledEventArgs (bool active)
		{
			this.active = active;
		}
	}
}
