/*
 * Tracks fog of war for one team on a hex map, where each field's node records which viewers see
 * it and whether it was ever discovered. Registering a viewer floods outward from its position
 * over fields whose ground jam factor is positive, spending that jam factor per field until its
 * vision points run out. Deregistering removes the viewer from the nodes in a box around its last
 * position. Each register, update or deregister ends in FireUpdates, which raises
 * OnVisiblityChanged with the touched nodes and reports newly discovered fields to the trigger
 * layer. Vision beacons are viewers with an expiry turn and are pruned when a turn starts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pixelpracht.Geometry2D;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Grounds;
using UnityEngine;
using GalsaNia.BW.Game.Core.Units;

namespace GalsaNia.BW.Game.Core.Layers
{
	public class VisibilityLayer
	{
		/// <summary>
		/// Default entry cost given to every new node.
		/// </summary>
		public const int MIN_COST = 10;

		#region Pathfinding
		public class VisNode
		{
			public enum Direction
			{
				North,
				NorthEast,
				SouthEast,
				South,
				SouthWest,
				NorthWest
			}

			public int X;	// Used to get back the hex from data
			public int Y;

			public List<VisNode> Links = null;
			public int Cost = MIN_COST;				// Cost of entering this field (If next field has 10 costs, this will be set to 10)
			public VisNode Previous;				// Too find the path	
			public bool AlwaysVisible = false;
			public bool Discovered = false;
			public HashSet<IViewer> Viewers;
			/// <summary>
			/// Cost spent to reach this node in the current SignIn flood; it is reset to
			/// int.MaxValue before each flood.
			/// </summary>
			public int CombinedCost;

			public VisNode(int x, int y)
			{
				this.X = x;
				this.Y = y;
			}


			/// <summary>
			/// Viewers is only created in SetSize, so nodes must come from there before this is
			/// read.
			/// </summary>
			public bool Visible { get { return AlwaysVisible || Viewers.Count > 0; } }

		}
		#endregion

		public interface IViewer
		{
			Hex Position { get; }
			Hex LastPosition { get; }
			int VisionPoints { get; }
		}

		private event EventHandler<VisibilityChangedEventArgs> OnVisiblityChangedInvoker;

		public event EventHandler<VisibilityChangedEventArgs> OnVisiblityChanged
		{
			add { OnVisiblityChangedInvoker += value; }
			remove { OnVisiblityChangedInvoker -= value; }
		}

		private HexMap<VisNode> _visData;
		private List<IViewer> _viewers;
		/// <summary>
		/// Fields first discovered since the last FireUpdates, waiting to be reported to the
		/// trigger layer.
		/// </summary>
		private List<Hex> _pendingDiscoveredFields;
		private HexFieldMap _groundMap;
		private string _team;
		private TriggerLayer _triggerLayer;
		private readonly GameProcessor _processor;

		/// <summary>
		/// Nodes touched since the last FireUpdates; SignIn and SignOut add to it, and it is
		/// cleared after the event is raised.
		/// </summary>
		private HashSet<VisNode> _changedNodes = new HashSet<VisNode>();
		private bool _defaultVisible = false;
		private bool _defaultDiscovered = false;

		#region Beacon Stuff
		/// <summary>
		/// Expired beacons stay in _viewers until the next turn start, so they are filtered out
		/// here.
		/// </summary>
		public IEnumerable<VisionBeacon> Beacons { get { return _viewers.OfType<VisionBeacon>().Where(each => each.UntilTurn >= _processor.CurrentTurn); } }
		#endregion

		public int Width { get { return _visData.Width; } }

		public int Height { get { return _visData.Height; } }

		public VisNode this[int x, int y]
		{
			get { return _visData.GetData(x, y); }
			set { _visData.SetData(x, y, value); }
		}

		public VisNode this[Hex p]
		{
			get { return _visData.GetData(p.X, p.Y); }
			set { _visData.SetData(p.X, p.Y, value); }
		}

		/// <summary>
		/// Layers built without a team report -1; otherwise the team string must parse as an
		/// integer.
		/// </summary>
		public int Team { 
			get {
				if (_team == null)
					return -1;
				return int.Parse(_team);
			} 
		}

		public VisibilityLayer(HexFieldMap groundMap, TriggerLayer triggerLayer, string team, GameProcessor processor)
		{
			_visData = new HexMap<VisNode>();
			_viewers = new List<IViewer>();
			_pendingDiscoveredFields = new List<Hex>();
			_groundMap = groundMap;
			_triggerLayer = triggerLayer;
			_team = team;
			_processor = processor;

			RegisterProcessor();
		}

		private void RegisterProcessor()
		{
			_processor.TurnStarted += OnTurnStarted;
		}

		private void OnTurnStarted(object sender, GameProcessorEventArgs gameProcessorEventArgs)
		{
			// The loop walks backwards so that removing a beacon does not shift entries still to
			// be visited, and the bounds check guards against removals made during the loop.
			for (var i = _viewers.Count - 1; i >= 0; i--)
			{
				if (i >= _viewers.Count)
					continue;
				var beacon = _viewers[i] as VisionBeacon;
				if (beacon == null)
					continue;
				if (beacon.UntilTurn < _processor.CurrentTurn)
					RemoveBeacon(beacon.ID);
			}
		}

		/// <summary>
		/// Builds a layer with no team, ground map or trigger layer, where every node starts with
		/// the given visible and discovered flags.
		/// </summary>
		public VisibilityLayer(int width, int height, bool discovered, bool visible, GameProcessor processor)
		{
			_visData = new HexMap<VisNode>();
			_defaultVisible = visible;
			_processor = processor;

			_defaultDiscovered = discovered;
			_viewers = new List<IViewer>();
			_pendingDiscoveredFields = new List<Hex>();
			SetSize(width, height);

			RegisterProcessor();
		}

		public void AddTemporalBeaconOneRound(Hex position)
		{
			// UntilTurn is the current turn plus one less than the player count: at turn 5 with 3
			// players UntilTurn is 7, so the beacon is listed through turn 7 and removed when turn
			// 8 starts.
			AddBeacon(new VisionBeacon(_processor.CurrentTurn - 1 + _processor.GetPlayers().Count())
				{
					Position = position,
					VisionPoints = 1
				});
		}

		public void SetSize(int width, int height)
		{
			// Beacons are deregistered before the nodes holding their viewer entries are replaced;
			// links are filled in a second pass because every neighbour must exist before it can
			// be collected.
			ClearBeacons();
			_visData.SetSize(width, height);
			for (int x = 0; x < _visData.Width; x++)
			{
				for (int y = 0; y < _visData.Height; y++)
				{
					VisNode node = new VisNode(x, y);
					node.Links = null;
					node.Viewers = new HashSet<IViewer>();
					node.AlwaysVisible = _defaultVisible;
					node.Discovered = _defaultDiscovered;
					_visData[x, y] = node;
				}
			}
			foreach (var field in _visData.Keys)
				_visData[field].Links = new List<VisNode>(_visData.GetAdjacentData(field));
		}

		#region Beacon Stuff

		public void ClearBeacons()
		{
			foreach (var beacon in _viewers.OfType<VisionBeacon>().ToArray())
				DeregisterViewer(beacon);
		}

		internal void AddBeacon(VisionBeacon beacon)
		{
			Logger.Log("Add beacon!", LogLevel.Log);
			// Removing any beacon with the same ID first makes adding act as a replace.
			RemoveBeacon(beacon.ID);
			RegisterViewer(beacon);
		}

		internal void RemoveBeacon(string id)
		{
			var toDelete = _viewers.OfType<VisionBeacon>().FirstOrDefault(b => b.ID == id);
			if (toDelete != null)
				DeregisterViewer(toDelete);
		}

		#endregion

		public void RegisterViewer(IViewer viewer)
		{
			// An already registered viewer is recomputed instead of being added twice.
			if (!_viewers.Contains(viewer))
			{
				_viewers.Add(viewer);
				SignIn(viewer);
				FireUpdates();
			}
			else
				UpdateViewer(viewer);
		}

		public void DeregisterViewer(IViewer viewer)
		{
			if (_viewers.Contains(viewer))
			{
				_viewers.Remove(viewer);
				SignOut(viewer);
				FireUpdates();
			}
		}

		/// <summary>
		/// SignOut clears around LastPosition and SignIn floods from Position, so the viewer must
		/// report its old hex as LastPosition when this is called.
		/// </summary>
		public void UpdateViewer(IViewer viewer)
		{
			if (_viewers.Contains(viewer))
			{
				SignOut(viewer);
				SignIn(viewer);
				FireUpdates();
			}
		}

		public bool IsVisible(Hex hex)
		{
			return IsVisible(hex.X, hex.Y);
		}

		public bool IsVisible(int x, int y)
		{
			// A missing node counts as not visible, just as IsDiscovered treats it as not
			// discovered.
			VisNode node = _visData[x, y];
			if (node == null)
				return false;
			return node.Visible;
		}

		public bool IsDiscovered(Hex hex)
		{
			return IsDiscovered(hex.X, hex.Y);
		}

		public bool IsDiscovered(int x, int y)
		{
			VisNode node = _visData[x, y];
			if (node == null)
				return false;
			return node.Discovered;
		}

		public IEnumerable<Hex> Where(Predicate<VisNode> predicate)
		{
			return _visData.Where(predicate);
		}

		public IEnumerable<Hex> SelectIn(Rectangle2D region, Predicate<VisNode> predicate)
		{
			return _visData.SelectIn(region, predicate);
		}

		/// <summary>
		/// The changed set is cleared once handlers return, and the pending list is swapped out
		/// before triggers fire, so fields discovered during trigger handling land in the fresh
		/// list.
		/// </summary>
		private void FireUpdates()
		{
			FireVisibilityChanged(_changedNodes);
			_changedNodes.Clear();

			if (_pendingDiscoveredFields.Count > 0)
			{
				var fields = _pendingDiscoveredFields;
				_pendingDiscoveredFields = new List<Hex>();
				foreach (Hex field in fields)
					_triggerLayer.FireFieldDiscovered(field, int.Parse(_team));
			}
		}

		/// <summary>
		/// Resets path state on every node, then runs a breadth-first relaxation in which a node is
		/// re-queued whenever a cheaper route reaches it. The start field is always seen, and each
		/// further field costs its own jam factor: 20 vision points over fields of jam factor 10
		/// reach the neighbours at 10 and the next ring at 20, while a third ring at 30 is skipped.
		/// </summary>
		private void SignIn(IViewer viewer)
		{
			Hex hex = viewer.Position;
			int visionPoints = viewer.VisionPoints;

			foreach (VisNode node in _visData.Values)
			{
				node.CombinedCost = int.MaxValue;
				node.Previous = null;
			}

			VisNode start = _visData[hex];
			if (start == null)
				return;

			SetDiscovered(start);
			start.Viewers.Add(viewer);
			_changedNodes.Add(start);
			start.CombinedCost = 0;

			Queue<VisNode> toProcess = new Queue<VisNode>();
			toProcess.Enqueue(start);

			while (toProcess.Count > 0)
			{
				VisNode next = toProcess.Dequeue();
				foreach (VisNode link in next.Links)
				{
					// Skip water
					var currentJamFactor = _groundMap.GetGroundDefinitionOfField(new Hex(link.X, link.Y)).JamFactor;
					// A jam factor of zero or less blocks sight entirely, so the field is neither
					// seen nor passed through.
					if (currentJamFactor <= 0)
						continue;

					if (next.CombinedCost + currentJamFactor > visionPoints)
						continue; // Ignore if vision is exhausted

					// This equals next.CombinedCost + jam < link.CombinedCost: only a strictly
					// cheaper route updates and re-queues the link, and adding the viewer again is
					// harmless because Viewers is a set.
					if (next.CombinedCost < link.CombinedCost - currentJamFactor)
					{
						link.CombinedCost = next.CombinedCost + currentJamFactor;
						link.Previous = next;
						toProcess.Enqueue(link);
						link.Viewers.Add(viewer);
						SetDiscovered(link);
						_changedNodes.Add(link);
					}
				}
			}
		}


		/// <summary>
		/// The flood is not retraced; instead the viewer is cleared from every node in a box around
		/// LastPosition, sized by how far vision can reach at the lowest jam factor, so 20 vision
		/// points with a lowest jam factor of 10 give a half-size of 2.
		/// </summary>
		private void SignOut(IViewer viewer)
		{
			Hex hex = viewer.LastPosition;
			int visionPoints = viewer.VisionPoints;
			// Hier braucht man jetzt das kleiste movementCost, damit man weit genug umliegend
			int minCost = (int)Mathf.Ceil(visionPoints / GroundDefinitions.minJamFactor);

			Rectangle2D rec = new Rectangle2D(hex.X - minCost, hex.Y - minCost, 2 * minCost, 2 * minCost);

			// Only nodes left with no viewer are reported, because nodes that keep another viewer
			// stay visible.
			foreach (VisNode node in _visData.GetData(rec))
			{
				// Remove viewer
				if (node.Viewers.Remove(viewer))
				{
					// Was this/(one of) the last viewer(s)?
					if (node.Viewers.Count == 0)
						_changedNodes.Add(node);
				}
			}
		}

		/// <summary>
		/// Only the first discovery queues the field, so the trigger layer hears of each field once
		/// per layer.
		/// </summary>
		private void SetDiscovered(VisNode next)
		{
			if (!next.Discovered)
			{
				next.Discovered = true;
				_pendingDiscoveredFields.Add(new Hex(next.X, next.Y));
			}
		}

		private void FireVisibilityChanged(HashSet<VisNode> changedNodes)
		{
			if (OnVisiblityChangedInvoker != null)
			{
				OnVisiblityChangedInvoker(this, new VisibilityChangedEventArgs(changedNodes));
			}
		}

		/// <summary>
		/// Unsubscribes from TurnStarted; without this the processor would keep pruning beacons on
		/// a discarded layer.
		/// </summary>
		public void Destroy()
		{
			_processor.TurnStarted -= OnTurnStarted;
		}
	}
}
