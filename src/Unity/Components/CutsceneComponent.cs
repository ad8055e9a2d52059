using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Maps;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Plays the campaign video or cutscene whose scene the state handler has loaded (the scene is
    /// named by the node's video or cutscene id): the scene's CutSceneCamera glides to its target,
    /// if it has one. Then the cutscene counts as completed, its node is done and the scene is left.
    /// </summary>
    public class CutsceneComponent : GameComponent
    {
        /// <summary>
        /// Cutscenes play unless the player switches them off.
        /// </summary>
        public static void InitSettings(SettingsManager settings)
        {
            settings.InitBool("PlayCutscenes", "Game", true);
        }

        public override void UpdateComponent(float deltaTime)
        {
            var handler = GameApp.StateHandler;
            var campaign = GameApp.CampaignManager.GetCampaign(handler.CampaignId);
            CampaignNode node = null;
            if (campaign == null || !campaign.Nodes.TryGetValue(handler.CampaignNodeId, out node))
                return;
            string scene = node is CampaignVideo ? ((CampaignVideo)node).VideoId : node is CampaignCutscene ? ((CampaignCutscene)node).CutsceneId : null;
            if (scene == null || scene != handler.CurrentState)
                return;
            // With PlayCutscenes off the scene is skipped.
            var camera = (CutSceneCamera)FindObjectOfType(typeof(CutSceneCamera));
            if (GameApp.Settings.GetBool("PlayCutscenes").Value && camera != null && !camera.IsDone())
                return;
            if (GameApp.CampaignManager.OnCutsceneCompleted != null)
                GameApp.CampaignManager.OnCutsceneCompleted(this, new CutsceneEventArgs { CutsceneName = scene });
            GameApp.CampaignManager.CompleteNode(handler.CampaignId, handler.CampaignNodeId);
            handler.LeaveCustomScene();
        }
    }
}
