using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units.Modules;

namespace GalsaNia.BW.Game.Core.AI {
    /// <summary>
    /// Provides entry costs independently from the underlying
    /// street layer mediums. I.e. the lowest movecost type sets 
    /// the NavNode gradient for all traversed terrain mediums. 
    /// </summary>
    public class NormalizedMoveCostProvider:INavNodeCostProvider {        
        private int _movePoints = 0;
        private MovementModule _moveModule = null;
        private StreetLayer _streetLayer = null;

        public NormalizedMoveCostProvider(MovementModule moveModule, StreetLayer streetLayer) {
            _streetLayer = streetLayer;
            _moveModule = moveModule;
            // Movement points are read once here, so later changes to the module do not affect
            // this provider.
            _movePoints = _moveModule.MovementPoints;
        }

        #region INavNodeCostProvider impl.
        public int GetNodeEntryCost(Hex nextHex, int combinedCost, Hex fromHex) {
            // Zero movement points would divide by zero below, so the hex is treated as
            // impassable.
            if(_movePoints <= 0) {
                return -1;
            }

            int morph = _streetLayer[nextHex];
            // A street value of zero or less means no street medium, and the hex is impassable.
            if (morph > 0) {

               var momidsOnHex = _streetLayer.GetMovecostIds(morph);
               
               // The first enterable medium with a non-negative cost wins, so medium order decides
               // the result.
               foreach (int momid in momidsOnHex) {
                   //Compute factor between lowest movecost type and MovementPoints
                   if (_moveModule.MoveCostProvider.MayEnter(momid)) {
                       int medCost = _moveModule.MoveCostProvider.GetCost(momid);

                       if (medCost >= 0) {
                           // Cost as a percentage of movement points, e.g. cost 2 with 8 points
                           // gives 25; integer division rounds down.
                           return (100 * medCost) / _movePoints;                          
                       }
                   }
               }           
            }
            return -1;
        }

        public bool Validate(Hex last, Hex current, Hex next) {
            return true;
        }
        #endregion
    }//class
}
