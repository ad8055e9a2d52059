using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Layers;
using static GalsaNia.BW.Game.Core.Layers.NavLayer;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Units.Modules.Interfaces;
using GalsaNia.BW.Game.Core.Units.UnitEventArgs;
using GalsaNia.BW.Game.Core.Utils;


namespace GalsaNia.BW.Game.Core.Units.Modules
{
	public class MovementModule : Module, IMapListener, ITeamListener, IGameProcessorListener
	{

		public event EventHandler<MoveUnitEventArgs> MoveUnit
		{
			add
			{
				MoveUnitInvoker += value;
			}
			remove
			{
				MoveUnitInvoker -= value;
			}
		}
	 	
		private EventHandler<MoveUnitEventArgs> MoveUnitInvoker;

		private IMoveCostProvider _movementCost;

		protected UnitMovement _unitMovement;
		protected ActionModule _actionModule;

		private MoveOrder _pendingOrder;

		protected Map _map;

		#region Properties

        public virtual int MovementPoints
        {
            get
            {
                if (Container.Unit == null) return 0;
                // A unit without a movementPoints property gets 0, which makes CanMove false.
                return Container.Unit.Properties.Has("movementPoints") ? (int)Container.Unit.Properties.Get("movementPoints") : 0;
            }
        }

        public IMoveCostProvider MoveCostProvider
        {
            get { return _movementCost; }
        }

        public INavNodeCostProvider NavCostProvider
        {
            get
            {
                // The current movement points are copied in on every access, so a flood uses the
                // unit's present value rather than the one it had at creation.
                _unitMovement.MovePoints = MovementPoints;
                return _unitMovement;
            }
        }

        /// <summary>
        /// Can the owner of this module move backward to some fields?
        /// </summary>
        public bool CanMoveBackward { get; set; }

	    #endregion


        #region Initialization

	    public MovementModule(IMoveCostProvider movementCost, Map map)
        {
            _movementCost = movementCost;
            _map = map;
	        CanMoveBackward = false;
        }

        public override void Init(IModuleContainer moduleContainer)
        {
            base.Init(moduleContainer);
            _actionModule = moduleContainer.FindFirst<ActionModule>();
            // Move orders sent to the container are routed to ExecuteMoveOrder. Its boolean result
            // tells whether the order was accepted.
            Container.RegisterCallback<MoveOrder>(ExecuteMoveOrder);
	        CreateUnitMovement();
        }

		private void CreateUnitMovement()
		{
			Unit unit = Container.Unit;
			// The visibility layer depends on the unit's current team, which is why it is looked
			// up again on each rebuild.
			VisibilityLayer visibility = _map.Visibility.GetLayer(unit.Team);
			_unitMovement = new UnitMovement(unit, _map.Navigation, _map.Grounds, visibility, _map.Streets, _map.Units, _map.MapObjectLayer);
		}

	    #endregion
	 
        #region Execution


        public bool CanMove()
        {
            return MovementPoints > 0 && _actionModule.HasAction(ActionType.Move);
        }

        /// <summary>
        /// Execute given move order.
        /// </summary>
        private bool ExecuteMoveOrder(MoveOrder order)
        {
            // The order stays pending until a MoveUnitEventArgs visualisation arrives in
            // OnOrderVisualized. On failure it is cleared here, because no animation will follow.
            _pendingOrder = order;
            _pendingOrder.Pending = true;
            var result = MoveOnPath(order.MovePath);
            if (!result)
            {
                _pendingOrder.Pending = false;
                _pendingOrder = null;
            }
            return result;
        }


        /// <summary>
        /// Animate this unit moving along given path.
        /// </summary>
        public virtual void AnimateMoveOnPath(Hex startPosition, IEnumerable<Hex> pathHexes, int stopIndex, bool forward, Guid movementId)
        {
            Container.Unit.QueueUnitEffect("move", Container.Unit);
	        if (MoveUnitInvoker != null)
	        {
	            // prepend the starting position to match the expected path
	            var path = new[] { startPosition } .Concat(pathHexes);
                // The start position is prepended to the path, so the stop index shifts by one.
                // For a 3-hex path, stopIndex 2 becomes 3, which is the last entry of the 4-entry
                // sequence sent to listeners.
                MoveUnitInvoker(this, new MoveUnitEventArgs(Container.Unit, path, stopIndex+1, forward, movementId));
	        }
        }


		/// <summary>
		/// Moves this unit on given path.
		/// </summary>
		/// <param name="pathHexes">Path to walk</param>
		private bool MoveOnPath(IEnumerable<Hex> pathHexes)
		{
            if (!CanMove()) return false;
            if (!ValidatePath(pathHexes))
            {
                Logger.Log("invalid path found", LogLevel.Log);
                return false;
            }


            // Pruning happens after validation, so the full ordered path must be valid even if the
            // unit stops short of a hidden unit. The move action is still paid in full for a
            // shortened path.
            List<Hex> path = PrunePath(pathHexes).ToList();
			if(PayCost())
			{
				internalMoveOnPath(path, Guid.NewGuid());
				return true;
			} 
			return false;
		}

	    protected virtual bool PayCost()
	    {
	        Action action = _actionModule.UseAction(ActionType.Move);
            // A null action means no move action could be used, and then the move is not executed.
            if (action != null) return true;
	        return false;
	    }

		protected virtual void internalMoveOnPath(List<Hex> path, Guid movementId)
		{
			Hex oldPosition = Container.Unit.Placement.Position;

            SegmentDirection newDir;
		    // The facing comes from the last step of the path. A one-hex path is measured from the
		    // old position, and an empty path keeps the current facing.
		    if (path.Count >= 2) newDir = path[path.Count - 2].GetDirection(path[path.Count - 1]);
		    else if (path.Any()) newDir = oldPosition.GetDirection(path[path.Count - 1]);
		    else newDir = Container.Unit.Placement.Direction;


            // when the move is backward, save direction we move in (forward)
            bool backwalking = CanMoveBackward && path.Any() && oldPosition.IsBackwardNeighbour(Container.Unit.Placement.Direction, path[0]);
			// When walking backward the unit keeps facing away from the direction of travel, so
			// the step direction is reversed. The animation then gets forward = false.
			if (backwalking) newDir = HexSegment.Reverse(newDir);


		    if (path.Any()) Container.Unit.MoveTo(path[path.Count - 1], newDir);
		    else Container.Unit.MoveTo(Container.Unit.Placement.Position, newDir);

            // For an empty path the stop index is -1, which the prepend adjustment turns into 0,
            // the start position.
            AnimateMoveOnPath(oldPosition, path, path.Count() - 1, !backwalking, movementId);
		}

        public enum PathPruning
        {
            None,
            StopBeforeMe,
            StopOnMe
        }

		private IEnumerable<Hex> PrunePath(IEnumerable<Hex> pathHexes)
		{
		    foreach (Hex hex in pathHexes)
		    {
		        var occupation = _map.Navigation.GetOccupation(Container.Unit, hex);
		        if (occupation == FieldOccupationFlags.HIDDEN_UNIT)
		        {
		            Unit hiddenUnit = _map.Units[hex];
		            var pathPruning = hiddenUnit.GetPathPruning(Container.Unit);
		            if (pathPruning != PathPruning.None)
		            {
		                if (pathPruning == PathPruning.StopOnMe)
		                {
                            // With StopOnMe the unit ends on the hidden unit's hex. Breaking right
                            // after this keeps the hex from being yielded twice.
                            yield return hex;
		                }
		                // With StopBeforeMe the hidden unit's hex is left out, and no later hex of
		                // the path is walked either way.
		                break;
		            }
		        }
		        yield return hex;
		    }
		}

		/// <summary>
		/// Validate that given path can be walked.
		/// </summary>
		/// <param name="pathHexes">Path to validate</param>
		/// <returns></returns>
		private bool ValidatePath(IEnumerable<Hex> pathHexes)
		{
			List<Hex> orderPathHexes = pathHexes.ToList();
			Hex fieldDest = orderPathHexes.Last();
			List<Hex> validPath = FindPath(fieldDest).ToList();
			if (validPath == null) return false;
			// The ordered path must match the freshly computed path hex by hex, in the same order
			// and with the same length. Any different route to the same destination is rejected.
			if (validPath.Count != orderPathHexes.Count) return false;
			for (int i = 0; i < orderPathHexes.Count; i++)
			{
				if (validPath[i] != orderPathHexes[i]) return false;
			}
			return true;

		}

        /// <summary>
        /// Finds the closest field the unit can move to given within given range.
        /// The result parameter will contain NULL if no field is found
        /// </summary>
        /// <param name="centerHex">Start of search</param>
        /// <param name="maxRange">Range of search</param>
        /// <param name="filter">Flags to filter invalid fields</param>
        /// <param name="result">will contain the found closest placeable field</param>
        /// <returns>true if any field is found, false otherwise</returns>
        public bool FindClosestPlaceableField(Hex centerHex, int maxRange, FieldOccupationFlags filter, ref Hex result)
        {
            // The range is exclusive: with maxRange 3, only fields at distance 0 to 2 are
            // searched. OrderBy is stable, so among fields at equal distance the first one in
            // Navigation order wins.
            var node = _map.Navigation.Values
                .Where(node_ => node_.Field.Distance(centerHex) < maxRange)
                .OrderBy(node_ => node_.Field.Distance(centerHex))
                .Where(node_ => _unitMovement.IsValidEndPoint(node_, filter).Possible)
                .FirstOrDefault();
            if(node != null)
            {
                result = node.Field;
                return true;
            }
            return false;
        }

	    /// <summary>
		/// Calculates list of all fields unit can move.
		/// </summary>
		/// <returns>Set of positions</returns>
		public HashSet<Hex> FindReachableFields()
		{
			return FindReachableFields(Container.Unit.Placement.Position);
		}


	    /// <summary>
		/// Calculates list of all fields unit can move, from given position.
		/// </summary>
		/// <returns>Set of positions</returns>
		public virtual HashSet<Hex> FindReachableFields(Hex startPosition)
		{
            // Flood rewrites the shared navigation state from this start, so each call replaces
            // the results of any earlier flood.
            _map.Navigation.Flood(startPosition, NavCostProvider);

            FieldOccupationFlags filter = FieldOccupationFlags.CONTAINER_UNIT | FieldOccupationFlags.HIDDEN_UNIT;
            return new HashSet<Hex>(_map.Navigation.Select(node => node.Previous != null && _unitMovement.IsValidEndPoint(node, filter).Possible));
		}


		/// <summary>
		/// Calculates path for this unit to move to given field
		/// </summary>
		/// <param name="newPos">New position</param>
		/// <returns>list of path fields</returns>
		public IEnumerable<Hex> FindPath(Hex newPos)
		{
            ValidHexResult result;
			return FindPath(Container.Unit.Placement.Position, newPos, out result, NavCostProvider);
		}

        /// <summary>
        /// Calculates path for this unit to move to given field
        /// </summary>
        /// <param name="newPos">New position</param>
        /// <param name="result">result of request</param>
        /// <returns>list of path fields</returns>
        public IEnumerable<Hex> FindPath(Hex newPos, out ValidHexResult result)
        {
            return FindPath(Container.Unit.Placement.Position, newPos, out result, NavCostProvider);
        }
       
		/// <summary>
		/// Calculates path for this unit to given field from startPosition
		/// </summary>
		/// <param name="startPos">starting position</param>
		/// <param name="newPos">desired position</param>
		/// <returns>list of path fields</returns>
		public IEnumerable<Hex> FindPath(Hex startPos, Hex newPos)
        {
            ValidHexResult result;
            return FindPath(startPos, newPos, out result, NavCostProvider);
		}

        /// <summary>
        /// Calculates path for this unit to given field from startPosition
        /// </summary>
        /// <param name="startPos">starting position, to flood the navigation from</param>
        /// <param name="newPos">desired position</param>
        /// <param name="result">result of request</param>
        /// <returns>list of path fields</returns>
        public virtual IEnumerable<Hex> FindPath(Hex startPos, Hex newPos, out ValidHexResult result, INavNodeCostProvider navCosts)
        {
            FieldOccupationFlags filter = FieldOccupationFlags.CONTAINER_UNIT | FieldOccupationFlags.HIDDEN_UNIT;
            result = new ValidHexResult(false, InvalidHexReason.NotReachable);
            // Every call refloods from startPos with the given cost provider, so Backtrack reads
            // only this search.
            _map.Navigation.Flood(startPos, navCosts);
            INavNode endNode = _map.Navigation[newPos];

            // A node with no Previous was not reached by the flood, so the result stays
            // NotReachable.
            if (endNode != null && endNode.Previous != null)
            {
                result = _unitMovement.IsValidEndPoint(endNode, filter);
                
                if (result.Possible)
                {
                    return _map.Navigation.Backtrack(endNode);
                }
            }
            // An unreachable or invalid destination yields an empty list, never null.
            return new List<Hex>();

        }

	    #endregion


        #region Callbacks

        public override void OnOrderVisualized(UnitOrderVisualisationEventArgs eventArgs)
        {
            if (eventArgs is MoveUnitEventArgs)
            {
                if (_pendingOrder != null)
                {
                    _pendingOrder.Pending = false;
                    _pendingOrder = null;
                }
            } 
        }

		#region OnMove

		public void AddToMap(Map map, Hex field, SegmentDirection dir)
		{
			CheckTags(field);
		}		

		public void MoveTo(Hex field, SegmentDirection dir)
		{
			CheckTags(field);
        }

		private void CheckTags(Hex field) {
			TagCollection tags = Container.Unit.Tags;
			if (tags != null && tags.Has("amphibious"))
            {
                // A street on a water field counts as land, so an amphibious unit there loses its
                // afloat tag.
                bool isWater = _unitMovement.IsWater(field) && !_unitMovement.IsStreet(field);
                bool isAfloat = tags.Has("afloat");
                // The afloat tag is added or removed only when the terrain type changes, so
                // repeated calls on the same kind of field leave the tags unchanged.
                if (isAfloat && !isWater) tags.Remove("afloat");
                else if(!isAfloat && isWater) tags.Add("afloat");
            }
        }

	    public virtual Unit OtherUnitMovedOnYou(Unit otherUnit)
	    {
            return null;
	    }
		
		/// <summary>
		/// Removes unit from map.
		/// </summary>
		public void RemoveFromMap() {
		}
		#endregion

		public bool IsLegalHex(Hex hex, bool allowTransporters)
        {
            var occupation = _map.Navigation.GetOccupation(Container.Unit, hex);
            // A hitched unit does not block the field. A container unit blocks it unless
            // transporters are allowed, and then the field counts as legal without the terrain
            // check.
            if(occupation != FieldOccupationFlags.NONE && occupation != FieldOccupationFlags.HITCHED_UNIT)
            {
                return allowTransporters && occupation == FieldOccupationFlags.CONTAINER_UNIT;
            }
            return _unitMovement.IsLegalHex(hex);
	    }

	    public void TurnStarted(Player player, bool isRestart)
	    {
	    }

	    public void TurnEnded(Player player)
	    {
	    }

		public void ChangeTeam(int oldTeam, int newTeam, bool triggered)
		{
            // The movement helper holds the visibility layer of the unit's team, so it is rebuilt
            // when the team changes.
            CreateUnitMovement();
        }
        #endregion
    }
}
