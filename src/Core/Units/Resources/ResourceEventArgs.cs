/*
 * Plain event data pairing a resource type string with two integers.
 */
using System;

namespace GalsaNia.BW.Game.Core.Units.Resources
{
	public class ResourceEventArgs : EventArgs
	{
		public string Type { get; set; }
		public int Value { get; set; }
		public int DeltaValue { get; set; }
	}
}
