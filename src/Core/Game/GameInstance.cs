using System;
using GalsaNia.BW.Game.Core.Missions.Abilities;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Resources.Serialization;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Game
{
    public class GameInstance
    {
        public Dialogs.DialogManager Dialogs { get; set; }
        public VariablesManager Variables { get; set; }
        public AI.AiManager Ai { get; set; }
        public Missions.Mission Mission { get; set; }
        public Units.UnitManager Units { get; set; }
        public Map Map { get; set; }
        public Triggers.TriggerManager Triggers { get; set; }
        public IRandomSource Random { get; set; }
        public LoaderCollection<Triggers.Action> ActionLoaders { get; set; }
        public GameProcessor Processor { get; set; }
        public GalsaNia.BW.Game.Core.MapObjects.MapObjectManager MapObjects { get; set; }
        public GalsaNia.BW.Game.Core.Orders.OrderDispatcher OrderDispatcher { get; set; }
        public PlayerAbilities Abilities { get; set; }
        public GalsaNia.BW.Game.Core.Resources.Serialization.LoaderCollection<GalsaNia.BW.Game.Core.Triggers.TriggerEvent> EventLoaders { get; set; }
        public GameLog GameLog { get; set; }

        public int GetStateHash() { throw new NotImplementedException(); }

        public void SaveGamestate(IGraphSerializer node) { throw new NotImplementedException(); }

        public void SaveMapState(IGraphSerializer mapNode) { throw new NotImplementedException(); }
    }
}
