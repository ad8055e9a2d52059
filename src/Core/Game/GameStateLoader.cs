/*
 * Writes and restores a game's state as five named child nodes of one serializer element: mission,
 * processor, random, dispatcher and variables. SaveMap creates them and LoadMap reads them back
 * under the same names, so a name changed in one method must change in the other. The loader holds
 * the processor, dispatcher, random generator and variable manager given to its constructor and
 * overwrites their state on load. The mission goes through a MissionLoader built around the
 * mission passed in.
 */
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Missions.Serialization;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Game
{
    class GameStateLoader : IMapLoader
    {
        #region private members
        private readonly MissionLoader _missionLoader;
        
        private readonly VariablesManager _variables;

        #endregion
        #region constructors
        private GameProcessor _processor = null;
        private OrderDispatcher _orderDispatcher = null;
        private RandomGenerator _random = null;

        public GameStateLoader(Mission mission, GameProcessor processor, OrderDispatcher dispatcher, RandomGenerator random,
                               VariablesManager variables)
        {
            _missionLoader = new MissionLoader(mission);
            _processor = processor;
            _random = random;
            _orderDispatcher = dispatcher;
            _variables = variables;
        }
        #endregion

        #region public methods

        public void LoadMap(IGraphSerializer element)
        {
            IGraphSerializer missionNode = element.GetChildNode("mission");
            _missionLoader.InitializeMission(missionNode);

            IGraphSerializer processorNode = element.GetChildNode("processor");
            _processor.Deserialize(processorNode);

            IGraphSerializer randomNode = element.GetChildNode("random");
            // Z and W each fall back to 0 when their attribute is absent from the node.
            _random.Z = randomNode.GetAttribute<uint>("z", 0);
            _random.W = randomNode.GetAttribute<uint>("w", 0);
            
            IGraphSerializer dispatcherNode = element.GetChildNode("dispatcher");
            // The dispatcher is reset with the saved next order id, or with 1 when the attribute
            // is missing.
            _orderDispatcher.Reset(dispatcherNode.GetAttribute<int>("next_order_id", 1));

            IGraphSerializer variablesNode = element.GetChildNode("variables");
            _variables.Deserialize(variablesNode);
        }

        public void SaveMap(IGraphSerializer element)
        {
            IGraphSerializer missionNode = element.CreateChildNode("mission");
            _missionLoader.SaveMission(missionNode);

            IGraphSerializer processorNode = element.CreateChildNode("processor");
            _processor.Serialize(processorNode);

            IGraphSerializer randomNode = element.CreateChildNode("random");
            randomNode.SetAttribute("z", _random.Z);
            randomNode.SetAttribute("w", _random.W);
            
            IGraphSerializer dispatcherNode = element.CreateChildNode("dispatcher");
            dispatcherNode.SetAttribute("next_order_id", _orderDispatcher.NextOrderId);

            IGraphSerializer variablesNode = element.CreateChildNode("variables");
            _variables.Serialize(variablesNode);
        }
        #endregion
    }
}
