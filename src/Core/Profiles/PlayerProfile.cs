/*
 * Persists the player's progress by handing named child nodes to the application's campaign,
 * tutorial, message, inventory and high-score managers, and keeps the last login email and token
 * itself. Load skips any section that is absent, while Save always writes every section. The token
 * saved here is what MultiplayerGameManager's AutoLogin reuses on a later sign-in.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Profiles
{
	public class PlayerProfile
	{
		public string CurrentDeviceID;
		public string LastEmail;
		public string LastLoginToken;

		internal void Load(IGraphSerializer rootNode){
			var campaignsNode = rootNode.GetChildNode ("campaigns");
			if (campaignsNode != null)
				GameApplication.Instance.CampaignManager.Load (campaignsNode);

			var tutorialsNode = rootNode.GetChildNode ("tutorial");
			if (tutorialsNode != null)
				GameApplication.Instance.HelpManager.Load (tutorialsNode);

			var newsNode = rootNode.GetChildNode ("message");
			if (newsNode != null)
				GameApplication.Instance.News.Load(newsNode);

			var inventoryNode = rootNode.GetChildNode ("inventory");
			if (inventoryNode != null)
				GameApplication.Instance.InventoryManager.Load(inventoryNode);

			var highscoreNode = rootNode.GetChildNode ("highscore");
			if (highscoreNode != null)
				GameApplication.Instance.HighScoreManager.Load (highscoreNode);

			// Without a login node both values keep what they held before; with one, each missing
			// attribute sets its value to null.
			var loginNode = rootNode.GetChildNode("login");
			if (loginNode != null) {
				if (loginNode.HasAttribute("email"))
					LastEmail = loginNode.GetAttribute("email", "");
				else LastEmail = null;

				if (loginNode.HasAttribute("token"))
					LastLoginToken = loginNode.GetAttribute("token", "");
				else LastLoginToken = null;
			}
		}

		internal void Save(IGraphSerializer rootNode){
			var campaignsNode = rootNode.CreateChildNode ("campaigns");
			GameApplication.Instance.CampaignManager.Save (campaignsNode);

			var tutorialNode = rootNode.CreateChildNode ("tutorial");
			GameApplication.Instance.HelpManager.Save (tutorialNode);

			var newsNode = rootNode.CreateChildNode ("message");
			GameApplication.Instance.News.Save (newsNode);

			var inventoryNode = rootNode.CreateChildNode ("inventory");
			GameApplication.Instance.InventoryManager.Save (inventoryNode);

			var highscoreNode = rootNode.CreateChildNode ("highscore");
			GameApplication.Instance.HighScoreManager.Save (highscoreNode);

			// Null or empty values are left out, so the token Logout clears is absent from the
			// saved node and Load turns it back into null.
			var loginNode = rootNode.CreateChildNode("login");
			if (!string.IsNullOrEmpty(LastEmail)) loginNode.SetAttribute("email", LastEmail);
			if (!string.IsNullOrEmpty(LastLoginToken)) loginNode.SetAttribute("token", LastLoginToken);
		}
	}
}
