using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core
{
    public class GameStateHandler : UnityEngine.MonoBehaviour, IApplicationStateHandler
    {
        public UnityEngine.Texture Background { get; set; }
        public UnityEngine.Texture ProgressBarBack { get; set; }
        public UnityEngine.Texture TipBackground { get; set; }
        public UnityEngine.Texture ProgressBar { get; set; }

        public bool Loading { get { throw new NotImplementedException(); } }

        public float Progress { get { throw new NotImplementedException(); } }

        public SceneStartupInfo StartupInfo { get; set; }
        public int CampaignId { get; set; }
        public int CampaignNodeId { get; set; }
        public Guid MapGuid { get; set; }

        public string CurrentState { get { throw new NotImplementedException(); } }

        public void LeaveCustomScene() { throw new NotImplementedException(); }

        public void LeaveGame() { throw new NotImplementedException(); }

        public void LoadCustomScene(string sceneName) { throw new NotImplementedException(); }

        public void LoadGame(IGraphSerializer gameState, int campaignId, int campaignNodeId, Guid mapGuid) { throw new NotImplementedException(); }

        public void LoadOnlineGame(IGraphSerializer gameState) { throw new NotImplementedException(); }

        public void RestartGame() { throw new NotImplementedException(); }

        public void StartGame(IGraphSerializer gameState, IEnumerable<Game.Player> players, int campaignId, int campaignNodeId, Guid mapGuid) { throw new NotImplementedException(); }

        public void StartOnlineGame(IGraphSerializer gameState, IEnumerable<Game.Player> players, uint seed) { throw new NotImplementedException(); }

        public void SetApplication(GameApplication app) { throw new NotImplementedException(); }
    }
}
