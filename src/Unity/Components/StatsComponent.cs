/*
 * Adds each update's delta time and frame count into the two fields, and once at least one second
 * has gathered, logs frames divided by elapsed time and starts a new window from zero.
 */
using GalsaNia.BW.Game.Core.Game;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Logs the frame rate once a second while the "ShowStats" setting is on.
    /// </summary>
    public class StatsComponent : GameComponent
    {
        private const string SHOW_STATS = "ShowStats";

        private float _time;
        private int _frames;

        public static void InitSettings(SettingsManager settings)
        {
            settings.InitBool(SHOW_STATS, "Debug", false);
        }

        public override void UpdateComponent(float deltaTime)
        {
            base.UpdateComponent(deltaTime);
            if (!GameApp.Settings.GetBool(SHOW_STATS).Value) return;

            _time += deltaTime;
            _frames++;
            // For example, 61 frames over 1.02 seconds log "59.8 fps".
            if (_time >= 1f)
            {
                Debug.Log("Stats: " + (_frames / _time).ToString("0.0") + " fps");
                _time = 0;
                _frames = 0;
            }
        }
    }
}
