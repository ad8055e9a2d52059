/*
 * Converts a ChangeGround action to and from a serializer node. Load reads the ground id and one
 * hex for each "field" child, and does so only when the node's type attribute matches. Save writes
 * the same attribute names back, so the two methods must stay in step.
 */
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;

namespace GalsaNia.BW.Game.Core.Actions
{
	public class ChangeGroundActionLoader : ILoader<Action>
	{
		public Action Load(IGraphSerializer serializer)
		{
			// For any other type value, Load returns null instead of throwing.
			if (serializer.GetAttribute("type", "") == "ChangeGroundAction")
			{
				ChangeGround action = new ChangeGround();
				action.GroundID = serializer.GetAttribute<int>("ground", 0);
				foreach (IGraphSerializer child in serializer.GetChildNodes("field"))
				{
					action.Fields.Add(new Hex(child.GetAttribute<int>("x", 0), child.GetAttribute<int>("y", 0)));
				}

				return action;
			}

			return null;
		}

		public bool Save(Action item, IGraphSerializer serializer)
		{
			// A failed cast makes Save return false without writing anything to the node.
			ChangeGround action = item as ChangeGround;
			if (action != null)
			{
				serializer.SetAttribute("type", "ChangeGroundAction");
				serializer.SetAttribute("ground", action.GroundID);
				foreach (Hex field in action.Fields)
				{
					IGraphSerializer slot = serializer.CreateChildNode("field");
					slot.SetAttribute("x", field.X);
					slot.SetAttribute("y", field.Y);
				}

				return true;
			}

			return false;
		}

		public Action CreateNew()
		{
			return new ChangeGround();
		}

		public string Name
		{
			get { return "ChangeGroundAction"; }
		}
	}
}
