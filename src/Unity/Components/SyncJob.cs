/*
 * Animation job shared by several unit controllers that completes once each listed controller has
 * called Start on it.
 */
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Unity.Units;

namespace GalsaNia.BW.Game.Unity.Components
{
    /// <summary>
    /// Blocks some controllers until all controllers reached this point
    /// </summary>
    public class SyncJob : AnimationJob
    {
        List<UnitController> _awaitingStart;
        UnitController _executer = null;
        public SyncJob(params UnitController[] toSync)
        {
            _awaitingStart = new List<UnitController>(toSync);
        }

        public override void Start(UnitController controller)
        {
            _executer = controller;
            // Removing an unlisted or already-removed controller changes nothing. With three
            // controllers, Done stays false after two calls and turns true on the third, while an
            // empty list completes on the first call.
            _awaitingStart.Remove(controller);
            if (!_awaitingStart.Any())
            {
                Logger.Log("Sync concludes!", LogLevel.Log);
                Done = true;
            }
        }

        public override void Update()
        {
            
        }

        public override void LateUpdate()
        {

        }

        public override void Finish()
        {
            
        }
    }
}
