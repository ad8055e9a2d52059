/*
 * Maps action type names found in data to ActionType values.
 */
using System;

namespace GalsaNia.BW.Game.Core.Units
{
    public struct ActionTemplate
    {
        public ActionType Type;

        internal static ActionType GetTypeFromString(string typeName)
        {
            // Matching is exact and case-sensitive, with one-letter aliases: "r", "repair" and
            // "support" all give Repair, while "hide" has no short form. Any other name throws.
            switch (typeName)
            {
                case "a":
                case "attack":
                    return ActionType.Attack;
                case "m":
                case "move":
                    return ActionType.Move;
                case "j":
                case "joker":
                    return ActionType.Joker;
                case "r":
                case "repair":
                case "support":
                    return ActionType.Repair;
                case "hide":
                    return ActionType.Hide;
                default:
                    throw new Exception("Unknown ActionType " + typeName);
            }
        }
    }
}
