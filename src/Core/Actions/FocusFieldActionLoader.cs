/*
 * Defines FocusField, which asks the map to focus on one hex, and its loader. RegisterWithGame
 * stores the map that Execute uses. The loader keeps the hex as separate "x" and "y" attributes
 * and builds a new Hex from them on load.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Triggers;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Units.Filter;
using Action = GalsaNia.BW.Game.Core.Triggers.Action;

namespace GalsaNia.BW.Game.Core.Actions
{

    /// <summary>
    /// Turns the view to a field.
    /// </summary>
    public class FocusField : Action
    {
        private Map _map;

        public Hex Field { get; set; }

        public override void RegisterWithGame(GameInstance game)
        {
            base.RegisterWithGame(game);
            _map = game.Map;
        }

        public override void Execute(IEventContext e)
        {
            _map.FocusField(Field);
        }

        public override string ToString()
        {
            return "Focus field " + Field;
        }
    }

    public class FocusFieldActionLoader : ILoader<Action>
    {
        private const string TypeKey = "FocusField";

        public string Name
        {
            get { return "Focus a field"; }
        }

        public Action CreateNew()
        {
            return new FocusField();
        }

        public Action Load(IGraphSerializer serializer)
        {
            // Nodes of other types belong to other loaders.
            if (serializer.GetAttribute("type", "") != TypeKey)
                return null;
            // Missing coordinates become 0, so a node without "x" and "y" focuses on hex (0, 0).
            return new FocusField { Field = new Hex(serializer.GetAttribute<int>("x", 0), serializer.GetAttribute<int>("y", 0)) };
        }

        public bool Save(Action item, IGraphSerializer serializer)
        {
            var action = item as FocusField;
            if (action == null)
                return false;
            serializer.SetAttribute("type", TypeKey);
            // The coordinates are written as two attributes, the same ones Load reads back into a
            // Hex.
            serializer.SetAttribute("x", action.Field.X);
            serializer.SetAttribute("y", action.Field.Y);
            return true;
        }
    }
}
