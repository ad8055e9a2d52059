/*
 * Controls moves between scenes and game sessions: starting a local or online game from a
 * serialized state, loading, restarting and leaving. It also exposes load progress and the
 * campaign, campaign node and map of the current session.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Game;

namespace GalsaNia.BW.Game.Core
{
    public interface IApplicationStateHandler
    {
        void LoadCustomScene(string sceneName);
        void LeaveCustomScene();
        void StartGame(IGraphSerializer gameState, IEnumerable<Player> players, int campaignId, int campaignNodeId, Guid mapGuid);
        /// <summary>
        /// Online games take a seed instead of campaign and map ids.
        /// </summary>
        void StartOnlineGame(IGraphSerializer gameState, IEnumerable<Player> players, uint seed);
        void RestartGame();
        void LoadGame(IGraphSerializer gameState, int campaignId, int campaignNodeId, Guid mapGuid);
        void LoadOnlineGame(IGraphSerializer gameState);
        void LeaveGame();

        bool Loading { get; }
        float Progress { get; }

        SceneStartupInfo StartupInfo { get; set; }

        int CampaignId { get; set; }

        int CampaignNodeId { get; set; }

        Guid MapGuid { get; set; }

        string CurrentState { get; }
    }
}
