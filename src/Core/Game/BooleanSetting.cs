/*
 * Exposes a bool setting as text: Values lists the two bool strings, and Selection converts
 * through bool.Parse, which throws on any other text.
 */
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Game
{
	public class BooleanSetting : BaseSetting<bool>, ISetting
	{
		public BooleanSetting(string name, string category) : base(name, category) { }

		public IEnumerable<string> Values {
			get {
				yield return true.ToString();
				yield return false.ToString();
			}
		}

		public string Selection {
			get {
				return Value.ToString();
			}
			set {
				Value = bool.Parse(value);
			}
		}
	}
}
