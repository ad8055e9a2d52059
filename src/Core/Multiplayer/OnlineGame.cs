/*
 * Keeps a turn-based match in step with a remote game service. While in Sending mode, orders
 * dispatched locally are stamped with the current turn, queued, and sent one turn per LogOrders
 * request; the _sending flag keeps at most one LogOrders or savegame request waiting for a reply.
 * While in Receiving mode, Update counts down a poll cooldown and calls GetTurns, whose reply
 * triggers GetOrders. Both replies queue received orders into the dispatcher only in consecutive
 * id order. Start must run after construction to seed the counters, and Close removes every
 * handler the constructor attached.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using System.Xml;

using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.WebServices;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;

namespace GalsaNia.BW.Game.Core.Multiplayer {
	public class OnlineGame {
		private Mission _mission;		
		private MultiplayerGameManager _manager;
		private OrderDispatcher _dispatcher;
		private GameProcessor _processor;		
		private OnlineGameDescriptor _gameDesc;	
		private RemoteServices _web;
		private ResourceManager _resources;
		private int _currentTurnId;
		/// <summary>
		/// Orders waiting to be sent, oldest turn first; packOrders removes the batch it sends.
		/// </summary>
		private List<Order> _unsentOrders;
		/// <summary>
		/// The batch from the last LogOrders request, put back in front of _unsentOrders if that
		/// request fails.
		/// </summary>
		private List<Order> _sentOrders = new List<Order>();
		/// <summary>
		/// Highest turn id sent or received; GetTurns asks from here and GetOrders asks for the
		/// turn after it.
		/// </summary>
		private int _lastKnownTurnId;
		private int _lastKnownOrderId;
		private bool _sending;
		/// <summary>
		/// Countdown in the units of Update's dtime; zero means no poll is scheduled.
		/// </summary>
		private float _pollCooldown;
		private Player _activePlayer;
		private State _currentMode;
		private GameInstance _game;
		/// <summary>
		/// A packed savegame waiting to be uploaded once no orders are pending; a newer auto save
		/// replaces an unsent one.
		/// </summary>
		private string _autoSaveData=null;
		
		public OnlineGame(MultiplayerGameManager manager, GameInstance game, OnlineGameDescriptor gameDesc, RemoteServices web, ResourceManager resources) {
			// Start overwrites the order and turn counters from the dispatcher and processor.
			// _lastKnownTurnId stays 0, so the first GetTurns asks from turn 0.
			_lastKnownOrderId = -1;
			_lastKnownTurnId = 0;
			_currentTurnId = 1;
			_sending = false;
						
			this._gameDesc = gameDesc;
			_manager = manager;
			_dispatcher = game.OrderDispatcher;
			_processor = game.Processor;
			this._mission = game.Mission;
			
			this._game = game;
			this._web = web;			
			this._resources = resources;
			_unsentOrders = new List<Order>();
			
			// Close must detach these same handlers, or a closed game would keep reacting to
			// dispatches and service replies.
			_dispatcher.OnOrderDispatched += OnOrderDispatched;
			_mission.MissionEnded += Mission_MissionEnded;
			
			_web.GameService.logOrders.onComplete += logOrders_onComplete;
			_web.GameService.logOrders.onError += logOrders_onError;

			_web.GameService.getTurns.onComplete += getTurns_onComplete;
            _web.GameService.getTurns.onError += getTurns_onError;

            _web.GameService.getOrders.onComplete += getOrders_onComplete;
            _web.GameService.getOrders.onError += onError;
			
            _web.GameService.endGame.onComplete += endGame_onComplete;
            _web.GameService.endGame.onError += onError;

			_web.GameService.abortGame.onComplete += abortGame_onComplete;
            _web.GameService.abortGame.onError += onError;

			_web.GameService.updateCurrentSavegame.onComplete += updateCurrentSavegame_onComplete;
            _web.GameService.updateCurrentSavegame.onError += updateCurrentSavegame_onError;
            Logger.Log("Online Game " + _gameDesc.gameId + " created", LogLevel.Log);
		}

		public int getGameId() {
			return _gameDesc.gameId;
		}

		public OnlineGameDescriptor Descriptor {
			get { return _gameDesc; }
		}

		public IEnumerable<OnlineGamePlayer> GetOnlineGamePlayers() {
			return _gameDesc.players;
		}
		/// <summary>
		/// Returns the first player on that team, or null if no player matches.
		/// </summary>
		public OnlineGamePlayer GetOnlineGamePlayer(int team) {
			foreach (var p in _gameDesc.players)
			{
				if (p.team==team)
					return p;
			}
			return null;
		}
		
		public void Start() {
			// Orders already dispatched locally are not queued again when received. For example,
			// NextOrderId 11 gives 10, so only orders from id 11 onward are accepted.
			_lastKnownOrderId = _dispatcher.NextOrderId - 1;
			_activePlayer = _processor.CurrentPlayer;
			_currentTurnId = _processor.CurrentTurn;
			
			_currentMode = State.Receiving;
			
			// The mode is set to Ended before EndMission, so Mission_MissionEnded returns early
			// and does not report the result again. If no player has the state "won", the winner
			// is 0.
			if (_gameDesc.state=="ended") {
				_currentMode=State.Ended;
				int winner=0;
				foreach (var p in _gameDesc.players)
				{
					if (p.state=="won")
						winner=p.team;
				}
				_game.Mission.EndMission(new MissionSucceded(winner));
			}
			
			Logger.Log("last knownOrderId: " + _lastKnownOrderId, LogLevel.Log);
			Logger.Log("last knownTurnId: " + _lastKnownTurnId, LogLevel.Log);
			// _pollCooldown is still 0 here, so Update does not poll until this request's reply
			// sets a cooldown.
			GetTurns();
		}
		
		private void GetTurns() {
			this._web.GameService.GetTurns(_lastKnownTurnId);
		}
		
		public void Close() {
			_dispatcher.OnOrderDispatched -= OnOrderDispatched;
			_mission.MissionEnded -= Mission_MissionEnded;
			
			_web.GameService.logOrders.onComplete -= logOrders_onComplete;
			_web.GameService.logOrders.onError -= logOrders_onError;

			_web.GameService.getTurns.onComplete -= getTurns_onComplete;
            _web.GameService.getTurns.onError -= getTurns_onError;

            _web.GameService.getOrders.onComplete -= getOrders_onComplete;
            _web.GameService.getOrders.onError -= onError;
			
            _web.GameService.endGame.onComplete -= endGame_onComplete;
            _web.GameService.endGame.onError -= onError;

			_web.GameService.abortGame.onComplete -= abortGame_onComplete;
            _web.GameService.abortGame.onError -= onError;
			
			_web.GameService.updateCurrentSavegame.onComplete -= updateCurrentSavegame_onComplete;
            _web.GameService.updateCurrentSavegame.onError -= updateCurrentSavegame_onError;
			
            Logger.Log("Online Game " + _gameDesc.gameId + " closed", LogLevel.Log);
		}

		private void Mission_MissionEnded(object sender, MissionEndEventArgs e) {
			if (_currentMode==State.Ended)
				return;
			
			_currentMode=State.Ended;
			// The winner is the playerId of the last victorious player in the list, or 0 if there
			// is none.
			int winner=0;
			foreach (var p in _gameDesc.players)
			{
				if (e.MissionEnd.IsTeamVictorious(p.team))
					winner=p.playerId;
			}
			
			_web.GameService.EndGame(_gameDesc.gameId, winner);
		}

		private void OnOrderDispatched(object sender, OrderEventArgs e) {
			Order order = e.Order;
			
			if (_currentMode==State.Sending) {
				if (_lastKnownOrderId < order.Id)
					_lastKnownOrderId = order.Id;					
				
				// The stamp is taken before the turn-change check below, so the order that hands
				// over the turn keeps the turn it ends. For example, it gets 5, and the counter
				// then moves to 6.
				order.TurnId = _currentTurnId;			
			}			
			
			if (_activePlayer!=_processor.CurrentPlayer) {
				_activePlayer = _processor.CurrentPlayer;
				// A change of current player is the only thing that advances the turn counter; the
				// assert checks that it matches the processor.
				_currentTurnId++;
				
				System.Diagnostics.Debug.Assert(_processor.CurrentTurn==_currentTurnId);
				
				//save each complete turn and send it to server
				if (_dispatcher.IsEmpty) {
					// The snapshot is only taken when nothing is queued, so it holds the state
					// after the whole turn.
					autoSave();
				}
			}		
	
			if (_currentMode==State.Sending) {
				_unsentOrders.Add(order);
				SendPendingOrders();
			}

			// May switch to Receiving once the turn has passed to a remote player.
			checkMode();
		}
		private void autoSave() {
			// The game state goes into a "savegame" child node of the serializer root, which is
			// then packed to base64 for upload.
			var root=_resources.GetSerializer("battleworldsdata");
			var node=root.CreateChildNode("savegame");
			_game.SaveGamestate(node);
			_autoSaveData = ResourceManager.PackBase64(root);
		}
		
		private void SendPendingOrders() {
			if (!this._sending) {				
				// Pending orders always go out before a pending savegame.
				if (_unsentOrders.Count > 0) {
					int legalTurnId = _unsentOrders[0].TurnId;
					// The batch is copied before packOrders removes it from _unsentOrders, so a
					// failed request can restore it.
					_sentOrders = _unsentOrders.FindAll(o => o.TurnId == legalTurnId);
					OnlineGameOrder[] orders = packOrders(_unsentOrders, legalTurnId);
					
					if (_lastKnownTurnId < legalTurnId)
						_lastKnownTurnId = legalTurnId;
					
					// The turn is closed when the batch is older than the current turn. For
					// example, batch turn 5 with current turn 6 sends closeTurn true.
					SendOrders(orders, legalTurnId, legalTurnId < _currentTurnId);					
				} else {					
					if (_autoSaveData!=null) {						
						var data=_autoSaveData;
						_autoSaveData=null;
						_sending = true;
						_web.GameService.UpdateCurrentSavegame(data);
					}
				}
			}
		}

		/// <summary>
		/// Each order of the given turn gets its own "order" XML root and is serialized to a string
		/// with its id. The orders are then removed from the caller's list, and orders of later
		/// turns stay for the next call.
		/// </summary>
		private OnlineGameOrder[] packOrders(List<Order> orders, int legalTurnId) {
			List<OnlineGameOrder> sendOrders = new List<OnlineGameOrder>();
			
			foreach (Order order in orders) {
				if (legalTurnId == order.TurnId) {
					XmlDocument dom = new XmlDocument();
					XmlElement root = dom.CreateElement("order");
					dom.AppendChild(root);
					IGraphSerializer serializer = new XmlHelper(root);
					
					OrderFactory.SerializeOrder(order, serializer);
					
					string serializedOrder = serializer.GetAsString();
					
					var onlineOrder = new OnlineGameOrder { orderId = order.Id, orderData = serializedOrder };
					sendOrders.Add(onlineOrder);
				}
			}
			orders.RemoveAll(o => o.TurnId == legalTurnId);
			return sendOrders.ToArray();
		}

		private void SendOrders(OnlineGameOrder[] orders, int turnId, bool closeTurn) {
			// The flag is set before the request; the logOrders handlers clear it.
			this._sending = true;
			_web.GameService.LogOrders(turnId, closeTurn, _manager.GetCurrentGameValue(), orders);
		}

		#region RPC Events
		
		private void logOrders_onComplete(LogOrdersResponse response) {
			Logger.Log("Logging orders complete!", LogLevel.Log);
			// Clearing the flag first lets the next turn's orders, or the pending savegame, go
			// out.
			this._sending = false;
			SendPendingOrders();
		}

		private void logOrders_onError(JsonRpcError response) {
			_sending = false;
			// The orders go back in front, to be sent again with the next send or poll.
			_unsentOrders.InsertRange(0, _sentOrders);
			onError(response);
			Logger.Log("Logging orders failed.", LogLevel.Log);
		}
		#endregion
		

		internal void Update(float dtime) {
			// Polling runs only while waiting for the other side; GetTurns is called again only
			// when a cooldown set by a reply or a failed poll runs out, so at most one poll is
			// pending. Orders whose sending failed go out again first.
			if (_currentMode==State.Receiving) {
				if (_pollCooldown > 0) {
					_pollCooldown -= dtime;
					if (_pollCooldown<=0) {
						SendPendingOrders();
						this.GetTurns();
					}
				}
			}
		}

		#region RPC Events
		private void getTurns_onComplete(GetTurnsResponse response) {
			// The cooldown is at least 3, even if the server asks for less.
			_pollCooldown = Math.Max(3, response.pollCooldown);
			
			List<Order> orders = new List<Order>();	
			// This snapshot marks the orders already applied; only ids above it are candidates.
			int knownOrderId=_lastKnownOrderId;
			
			foreach (OnlineGameTurn turn in response.turns) {
				string turnData = turn.turnData;
				IGraphSerializer turnSerializer = this._resources.GetSerializerFromXml(turnData, "orders");
				
				foreach (IGraphSerializer element in turnSerializer.GetChildNodes("order")) {
					Order order = OrderFactory.DeserializeOrder(element);
					
					if (order.Id > _lastKnownOrderId)
						_lastKnownOrderId = order.Id;
					
					if (order.Id > knownOrderId)
						orders.Add(order);
				}
				
				if (turn.turnId > _lastKnownTurnId)
					_lastKnownTurnId = turn.turnId;		
			}
			// sort orders by order id
			foreach (Order order in orders.OrderBy(order => order.Id)) {
				// Only an unbroken run of ids is queued. For example, with 10 known and 11, 12 and
				// 14 received, 11 and 12 are queued and 14 is logged because 13 was expected. A
				// duplicate id is also logged.
				if (knownOrderId + 1 == order.Id) {
					knownOrderId = order.Id;
					_dispatcher.Queue(order);
				} else {
					Logger.Log(String.Format("Wrong order id: {0} where {1} expected", order.Id, knownOrderId + 1), LogLevel.Warning);
				}
			}
			// After the completed turns, the orders of the following turn are fetched.
			getOrders();
		}
		private void getTurns_onError(JsonRpcError error) {
			// A failed poll is followed by the next one after the shortest cooldown.
			_pollCooldown = 3;
			onError(error);
		}
		private void getOrders() {
			this._web.GameService.GetOrders(this._lastKnownTurnId + 1);
		}

		private void getOrders_onComplete(GetOrdersResponse response) {
			List<Order> orders = new List<Order>();
			int knownOrderId = _lastKnownOrderId;
		
			foreach (OnlineGameOrder onlineGameOrder in response.orders) {
				var orderData = onlineGameOrder.orderData;
				var  orderSerializer = this._resources.GetSerializerFromXml(orderData, "order");
				var  order = OrderFactory.DeserializeOrder(orderSerializer);

				if (order.Id > _lastKnownOrderId)
					_lastKnownOrderId = order.Id;

				if (order.Id > knownOrderId)
					orders.Add(order);
			}

			// sort orders by order id
			foreach (Order o in orders.OrderBy(order => order.Id)) {
				if (knownOrderId + 1 == o.Id) {
					knownOrderId = o.Id;
					_dispatcher.Queue(o);
				} else {
					Logger.Log(String.Format("Wrong order id: {0} where {1} expected", o.Id, knownOrderId + 1), LogLevel.Warning);
				}
			}
			// This can switch to Sending if the remote turn has finished and nothing is left to
			// play.
			checkMode();
		}
		private void checkMode() {
			//if we are not currently sending orders we need to switch to Receiving mode if it is not our turn
			
			if (_currentMode==State.Ended)
				return;
			
			// The mode only changes when the dispatcher is empty, so it never flips while queued
			// orders are still playing.
			if (_dispatcher.IsEmpty) {
				_currentMode = ((_processor.CurrentPlayer.PlayerType==PlayerType.Remote) ? State.Receiving : State.Sending);
			}
		}
		private void abortGame_onComplete(AbortGameResponse response) {
		}

		private void endGame_onComplete(EndGameResponse response) {
		}
		private void updateCurrentSavegame_onComplete(UpdateCurrentSavegameResponse response) {
			this._sending = false;
			SendPendingOrders();
		}
		private void updateCurrentSavegame_onError(JsonRpcError error) {
			// The failed savegame is not kept for retry; sending continues with the orders.
			this._sending = false;
			onError(error);
			SendPendingOrders();
		}

		private void onError(JsonRpcError error) {
			Logger.Log(error);
			// The error message is passed on to the manager after logging.
			_manager.OnOnlineGameError(error.message);
		}
		#endregion

		internal void UpdatePlayerNames() {
			foreach (var op in _gameDesc.players)
			{
				// Names are matched to local players by team number.
				this._processor.GetPlayer(op.team).Name = op.name;
			}
		}

		internal bool IsSending() {
			// True while a LogOrders or savegame request is waiting for its reply.
			return _sending;
		}
		
		private enum State {
			Sending,
			Receiving,
			Ended
		}
	}
}
