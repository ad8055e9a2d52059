/*
 * Holds two mission badge limits and an active flag, and reads and writes the two limits as
 * "badge" child nodes of a serializer node; Active is neither loaded nor saved.
 */
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Missions
{
	public class BadgeManager
	{
		private int maxRounds;
		private int maxUnitsLost;
		private bool active;

		public int MaxRounds
		{
			get { return maxRounds; }
			set { maxRounds = value; }
		}

		public int MaxUnitsLost
		{
			get { return maxUnitsLost; }
			set { maxUnitsLost = value; }
		}

		public bool Active
		{
			get { return active; }
			set { active = value; }
		}

		public BadgeManager()
		{
			Reset();
		}

		internal void Reset()
		{
			Active = false;
			MaxRounds = 0;
			MaxUnitsLost = 0;
		}

		internal void Load(IGraphSerializer badgesNode)
		{
			// Load does not call Reset, so a limit absent from the node keeps its prior value;
			// unknown names are skipped, and a repeated name keeps its last value.
			foreach (IGraphSerializer badgeNode in badgesNode.GetChildNodes("badge"))
			{
				string name = badgeNode.GetAttribute("name", "");
				switch (name)
				{
					case "maxRounds":
						MaxRounds = badgeNode.GetAttribute<int>("value", 0);
						break;
					case "maxUnitsLost":
						MaxUnitsLost = badgeNode.GetAttribute<int>("value", 0);
						break;
				}
			}
		}

		internal void Save(IGraphSerializer badgesNode)
		{
			// Both entries are always written, so reloading restores both limits, including zeros.
			IGraphSerializer badgeNode = badgesNode.CreateChildNode("badge");
			badgeNode.SetAttribute("name", "maxRounds");
			badgeNode.SetAttribute("value", MaxRounds);

			badgeNode = badgesNode.CreateChildNode("badge");
			badgeNode.SetAttribute("name", "maxUnitsLost");
			badgeNode.SetAttribute("value", MaxUnitsLost);
		}
	}
}
