/*
 * Carries the name of a changed setting together with its value before and after the change, as
 * raised by BaseSetting's Changed event.
 */
using System;

namespace GalsaNia.BW.Game.Core.Game
{
	public class ValueChangedEventArgs<TT> : EventArgs
	{
		public readonly TT OldValue;
		public readonly TT NewValue;
		public readonly string SettingName;

		public ValueChangedEventArgs(string settingName,TT OldValue, TT NewValue)
		{
			SettingName = settingName;
			this.OldValue = OldValue;
			this.NewValue = NewValue;
		}
	}
}
