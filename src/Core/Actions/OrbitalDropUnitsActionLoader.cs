/*
 * Converts OrbitalDropUnits trigger actions to and from serializer nodes. Each node carries a type
 * tag, team, hex x and y, one child "unit" node per squad template name, and an optional squad
 * attribute. Load builds an action only when the node's type matches and returns null otherwise.
 * Save writes only when the item is an OrbitalDropUnits and returns false otherwise, so neither
 * touches other action kinds.
 */
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Triggers;

namespace GalsaNia.BW.Game.Core.Actions
{
  public class OrbitalDropUnitsActionLoader : ILoader<Action>
  {
    public Action Load(IGraphSerializer serializer)
    {
      // A node with no type attribute reads as an empty string and so yields null.
      if(serializer.GetAttribute("type", "") == "OrbitalDropUnits")
      {
        OrbitalDropUnits action = new OrbitalDropUnits();

        action.Team = serializer.GetAttribute("team", 0);
        int posX = serializer.GetAttribute("x", 0);
        int posY = serializer.GetAttribute("y", 0);
        action.Field = new Hex(posX, posY);

        foreach(IGraphSerializer child in serializer.GetChildNodes("unit"))
        {
          action.SquadTemplateNames.Add(child.Text);
        }

        action.SquadName = serializer.GetAttribute("squad", "");
        return action;
      }
      return null;
    }

    public bool Save(Action item, IGraphSerializer serializer)
    {
      OrbitalDropUnits action = item as OrbitalDropUnits;
      if(action != null)
      {
        serializer.SetAttribute("type", "OrbitalDropUnits");
        serializer.SetAttribute("team", action.Team);
        serializer.SetAttribute("x", action.Field.X);
        serializer.SetAttribute("y", action.Field.Y);
        foreach(string template in action.SquadTemplateNames)
        {
          serializer.CreateChildNode("unit").Text = template;
        }
        // A null or empty squad name is not written, and Load reads the missing attribute back as
        // an empty string.
        if(!string.IsNullOrEmpty(action.SquadName))
          serializer.SetAttribute("squad", action.SquadName);
        return true;
      }
      return false;
    }

    public Action CreateNew()
    {
      return new OrbitalDropUnits();
    }

    public string Name
    {
      get { return "Drop a Squad of Units from the Orbit!"; }
    }
  }
}
