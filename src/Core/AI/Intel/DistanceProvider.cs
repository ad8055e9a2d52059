/*
 * Prices each step of a unit's path search in percent of one move, where 100 equals one full move.
 * GetNodeEntryCost first stops a path whose running cost already passes the limit set from
 * maxMoves. It then rejects a step whose ground transition the unit's move-cost table marks
 * negative, unless both hexes carry streets. Otherwise it prices the entered hex by its street
 * move-cost id, or by its ground definition when there is no street. Validate and IsValidEndPoint
 * accept every hex.
 */
using GalsaNia.BW.Game.Core.Layers;
using GalsaNia.BW.Game.Core.Units.Modules;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.AI.Intel
{
    public class DistanceProvider : INavNodeCostProvider
    {
        private readonly MovementModule _moveModule;
        private readonly float _costToPercent;
        private readonly float _combinedCostLimit;
		private readonly Map _map;

        public DistanceProvider(MovementModule moveMod, Map map, int maxMoves)
        {
            _moveModule = moveMod;
            _map = map;
            int mp = _moveModule.MovementPoints;
            // Scales raw field costs to percent of the unit's movement points: with 4 movement
            // points this is 25, so a field cost of 2 becomes 50.
            _costToPercent = 100 / (float)mp;
            // Running-cost cap in the same percent units, e.g. maxMoves 3 gives 300.
            _combinedCostLimit = maxMoves * 100;
        }

        public bool Validate(Hex lastHex, Hex fromHex, Hex nextHex)
        {
            return true;
        }


        public bool IsValidEndPoint(Hex pos)
        {
            return true;
        }

		private bool IsTransitionPossible (Hex fromHex, Hex nextHex)
		{
			// Two street hexes always allow the step, whatever their ground types.
			if (_map.Streets.GetData(fromHex.X, fromHex.Y) > 0 && _map.Streets.GetData(nextHex.X, nextHex.Y) > 0) // both on streets
				return true;
			
			var fromGroundType = _map.Grounds.GetData(fromHex.X, fromHex.Y);
			var toGroundType = _map.Grounds.GetData(nextHex.X, nextHex.Y);
			var transitionCost = _moveModule.MoveCostProvider.GetTransitCost(fromGroundType, toGroundType);
			if (transitionCost < 0) // InvalidMoveCost
				return false;
			
			return true;
		}

        /*
		 * returns Percent: 100pp == move 1f
		 */
        public int GetNodeEntryCost(Hex nextHex, int combinedCost, Hex fromHex)
        {
            // The check uses the cost so far, before this hex is added, so the last accepted step
            // can push the total past the cap.
            if (combinedCost > _combinedCostLimit)
                return -1;

			if (!IsTransitionPossible(fromHex, nextHex))
				return -1;

			int moveCostId;
			int currentField = _map.Streets.GetData(nextHex.X, nextHex.Y);
			// A nonzero low byte of the street layer counts as a street here, so street pricing
			// wins over ground pricing.
			if ((currentField & 0xff) > 0) // street is present
				moveCostId = _map.Streets.GetStreetMovecostId (currentField);
			else // only ground
				moveCostId = _map.Grounds.GetGroundDefinitionOfField(nextHex).MovecostID;

			int fieldCost = _moveModule.MoveCostProvider.GetCost (moveCostId);
			if (fieldCost < 0) //unpassable
                return -1;

            return (int)(fieldCost * _costToPercent);
        }
    }
}
