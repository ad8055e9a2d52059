/*
 * Result record whose ThereIs flag starts false and whose PostStrings list starts empty.
 */
using System.Collections;

namespace SevenZip.CommandLineParser
{
	public class SwitchResult
	{
		public bool ThereIs;
		public bool WithMinus;
		public ArrayList PostStrings = new ArrayList();
		public int PostCharIndex;

		public SwitchResult()
		{
			ThereIs = false;
		}
	}
}
