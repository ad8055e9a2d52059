/*
 * Plain mutable data holder that pairs a message text with a color and a 3D position, all set when
 * it is constructed.
 */
using System;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components {
	public class BattleMessage {
		public BattleMessage(String text, Color color, Vector3 position) {
			Text = text;
			Color = color;
			Position = position;
		}
		
		public Vector3 Position { get; set; }
		
		public String Text { get; set; }
		
		public Color Color { get; set; }
	}
}
