using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Game
{
	public class ListSetting : BaseSetting<string>, ISetting
	{
		public IList<string> _values = null;
		
		public ListSetting(string name, string category, IList<string> values) : base(name, category)
		{
			_values = values;
			// With an empty list the initial value stays null until a selection is made.
			if (_values.Count > 0)
				_value = _values.First ();
		}
		public IEnumerable<string> Values {
			get { return _values; }
		}
		public string Selection {
			get {
				return Value;
			}
			set {
				// is value a valid entry?
				if (_values.Contains(value))
					Value = value;
				else
					// if not, select the first entry
					if (_values.Count > 0)
						Value = _values [0];
				else
					// no entry at all! set empty string
					Value = "";
			}
		}
	}
}
