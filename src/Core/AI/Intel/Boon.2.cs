using UnityEngine;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.AI.Intel {
	/// <summary>
	/// Boons are ways for a unit to get more power, like healing
	/// </summary>
	public class Boon {
		protected Hex _position;
		public Boon(Hex pos){
			_position = pos;
		}

		public Hex Position {
			get{
				return _position;
			}
		}

		/// <summary>
		/// Every unit may use it by default; subclasses can override this.
		/// </summary>
		public virtual bool IsUsableBy(Unit unit){
			return true;
		}

	}
}
