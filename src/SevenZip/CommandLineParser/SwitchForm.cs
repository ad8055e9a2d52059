/*
 * Data holders: a command identifier with a post-string flag, and a character set with an
 * empty-allowed flag.
 */
namespace SevenZip.CommandLineParser
{
	public class CommandForm
	{
		public string IDString = "";
		public bool PostStringMode = false;
		public CommandForm(string idString, bool postStringMode)
		{
			this.IDString = idString;
			this.PostStringMode = postStringMode;
		}
	};

	class CommandSubCharsSet
	{
		public string Chars = "";
		public bool EmptyAllowed = false;
	}
}
