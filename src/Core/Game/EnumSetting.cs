/*
 * Exposes an enum setting as its member names, and falls back to the enum's first value when
 * Selection receives a name that is not defined.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Game
{
	public class EnumSetting<T> : BaseSetting<T>, ISetting
	{
		public EnumSetting(string name, string category) : base(name, category)
		{
			if(!typeof(T).IsEnum)
				throw new NotSupportedException("T must be an enumerated type");
		}

		public IEnumerable<string> Values {
			get {
				return from value in System.Enum.GetValues(typeof(T)).Cast<T>() select value.ToString(); 
			}
		}
	
		public string Selection {
			get {
				return Value.ToString();
			}
			set {
				// Name matching is case-sensitive, and numeric text counts as undefined here.
				if (System.Enum.IsDefined(typeof(T), value))
					Value = (T)System.Enum.Parse(typeof(T), value);
				else
					Value = (T)System.Enum.GetValues (typeof(T)).GetValue (0);
			}
		}
	}
}
