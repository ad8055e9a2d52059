/*
 * Reads and writes SetSquadOperationArea actions as a squad name plus the x and y of a centre hex,
 * claiming only nodes whose "type" is "SetSquadOperationArea".
 */
using System;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{
    public class SetSquadOperationAreaActionLoader
        : ILoader<Action>
    {
        #region ILoader<Action> Member

        public Action Load(IGraphSerializer serializer)
        {
            if (serializer.GetAttribute("type", "") == "SetSquadOperationArea")
            {
                // A missing squad gives "", and missing coordinates default to -1. For example, a
                // node with no x or y loads with CenterHex (-1,-1) rather than null.
                return new SetSquadOperationArea()
                {
                    SquadName = serializer.GetAttribute("squad", ""),
                    CenterHex = new Hex(serializer.GetAttribute<int>("x", -1), serializer.GetAttribute<int>("y", -1))
                };
            }
            return null;
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            SetSquadOperationArea thisAction = item as SetSquadOperationArea;
            if (thisAction != null)
            {
                serializer.SetAttribute("type", "SetSquadOperationArea");
                serializer.SetAttribute("squad", thisAction.SquadName);
                // A null CenterHex saves without x and y. Loading that node gives Hex(-1,-1), not
                // null, so the value does not come back unchanged.
                if (thisAction.CenterHex != null)
                {
                    serializer.SetAttribute("x", thisAction.CenterHex.X);
                    serializer.SetAttribute("y", thisAction.CenterHex.Y);
                }
                // This returns true whether or not coordinates were written.
                return true;
            }
            return false;
        }

        public Action CreateNew()
        {
            return new SetSquadOperationArea();
        }

        public string Name
        {
            get { return "SetSquadOperationArea"; }
        }

        #endregion
    }

}
