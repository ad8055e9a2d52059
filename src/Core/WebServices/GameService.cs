/*
 * Exposes the game lobby and turn operations as methods that each fill one request object from
 * their arguments and pass it, with the matching AsyncCall, to the inherited CallJsonRpc. Each
 * AsyncCall is created once in the constructor with its remote method name and the same URL given
 * to the base class, so every request method depends on the constructor having run. No method
 * returns a response. The AsyncCall passed with a request is the object tied to that call.
 * LogOrders is the only operation with two entry points, and both end in the same call.
 */
using System;

using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;

namespace GalsaNia.BW.Game.Core.WebServices {
  public class GameService : BaseService {
    /// <summary>
    /// There is one AsyncCall per remote method. These fields are public and not readonly, so
    /// replacing one after construction changes which object later requests of that kind are passed
    /// with.
    /// </summary>
    public AsyncCall<CreateGameResponse> createGame;
    public AsyncCall<CreateOpenGameResponse> createOpenGame;
    public AsyncCall<GetGamesResponse> getGames;
    public AsyncCall<JoinGameResponse> joinGame;
    public AsyncCall<EnterGameResponse> enterGame;
    public AsyncCall<LeaveGameResponse> leaveGame;
    public AsyncCall<LogOrdersResponse> logOrders;
    public AsyncCall<EndTurnResponse> endTurn;
    public AsyncCall<GetOrdersResponse> getOrders;
    public AsyncCall<GetTurnsResponse> getTurns;
    public AsyncCall<UpdateCurrentSavegameResponse> updateCurrentSavegame;
    public AsyncCall<AbortGameResponse> abortGame;
    public AsyncCall<EndGameResponse> endGame;
    public AsyncCall<SetIngameMessageResponse> setIngameMessage;
    public AsyncCall<GetPlayersResponse> getPlayers;

    /// <summary>
    /// The same URL is passed to the base constructor and to each of the fifteen AsyncCall objects,
    /// and each object is paired with its own method name string.
    /// </summary>
    public GameService(JsonRpcMessageQueue queue, string url) : base(queue, url) {  
      this.createGame = new AsyncCall<CreateGameResponse>("createGame", url);
      this.createOpenGame = new AsyncCall<CreateOpenGameResponse>("createOpenGame", url);
      this.getGames = new AsyncCall<GetGamesResponse>("getGames", url);
      this.joinGame = new AsyncCall<JoinGameResponse>("joinGame", url);
      this.enterGame = new AsyncCall<EnterGameResponse>("enterGame", url);
      this.leaveGame = new AsyncCall<LeaveGameResponse>("leaveGame", url);
      this.logOrders = new AsyncCall<LogOrdersResponse>("logOrders", url);
      this.endTurn = new AsyncCall<EndTurnResponse>("endTurn", url);
      this.getOrders = new AsyncCall<GetOrdersResponse>("getOrders", url);
      this.getTurns = new AsyncCall<GetTurnsResponse>("getTurns", url);
      this.abortGame = new AsyncCall<AbortGameResponse>("abortGame", url);
      this.endGame = new AsyncCall<EndGameResponse>("endGame", url);
      this.updateCurrentSavegame = new AsyncCall<UpdateCurrentSavegameResponse>("updateCurrentSavegame", url);
      this.setIngameMessage = new AsyncCall<SetIngameMessageResponse>("setIngameMessage", url);
      this.getPlayers = new AsyncCall<GetPlayersResponse>("getPlayers", url);
    }

    public void CreateGame(string name, Guid mapGuid, string mapData,
        OnlineGamePlayer[] players, int maxResponseTime, bool tryRanked) {
      // The Guid is sent as text. Guid.ToString() gives the default hyphenated 36-character form,
      // grouped as 8-4-4-4-12 hex digits.
      var request = new CreateGameRequest {
        name = name,
        mapData = mapData,
        mapGuid = mapGuid.ToString(),
        players = players,
        maxResponseTime = maxResponseTime,
        tryRanked = tryRanked,
      };
      CallJsonRpc(this.createGame, request);
    }

    /// <summary>
    /// Takes the same arguments and fills the same fields as CreateGame, but builds a
    /// CreateOpenGameRequest and passes it with createOpenGame instead.
    /// </summary>
    public void CreateOpenGame(string name, Guid mapGuid, string mapData,
        OnlineGamePlayer[] players, int maxResponseTime, bool tryRanked) {
      var request = new CreateOpenGameRequest {
        name = name,
        mapData = mapData,
        mapGuid = mapGuid.ToString(),
        players = players,
        maxResponseTime = maxResponseTime,
        tryRanked = tryRanked,
      };
      CallJsonRpc(this.createOpenGame, request);
    }

    public void JoinGame(int gameId, int team) {
      var request = new JoinGameRequest {
        gameId = gameId,
        team = team,
      };
      CallJsonRpc(this.joinGame, request);
    }

    public void GetGames() {
      // No fields are set, so the request is sent exactly as its constructor leaves it.
      var request = new GetGamesRequest {
      };
      CallJsonRpc(this.getGames, request);
    }

    public void EnterGame(int gameId) {
      var request = new EnterGameRequest {
        gameId = gameId,
      };
      CallJsonRpc(this.enterGame, request);
    }

    public void LeaveGame(int gameId) {
      var request = new LeaveGameRequest {
        gameId = gameId,
      };
      CallJsonRpc(this.leaveGame, request);
    }

    /// <summary>
    /// Builds the request, sends it through the overload below, and returns the same request
    /// object. The caller can keep what was sent, for example to pass it to
    /// LogOrders(LogOrdersRequest) again later.
    /// </summary>
    public LogOrdersRequest LogOrders(int turnId, bool closeTurn, int gameValue,
        OnlineGameOrder[] orders) {
      var request = new LogOrdersRequest {
        turnId = turnId,
        orders = orders,
        closeTurn = closeTurn,
        gameValue = gameValue,
      };
      LogOrders(request);
      return request;
    }

    /// <summary>
    /// Lets a caller send a request it built or kept itself. Both overloads reach logOrders only
    /// through this call.
    /// </summary>
    public void LogOrders(LogOrdersRequest request) {
      CallJsonRpc(this.logOrders, request);
    }

    public void EndTurn(int turnId) {
      var request = new EndTurnRequest {
        turnId = turnId,
      };
      CallJsonRpc(this.endTurn, request);
    }

    public void GetOrders(int turnId) {
      var request = new GetOrdersRequest {
        turnId = turnId,
      };
      CallJsonRpc(this.getOrders, request);
    }

    public void GetTurns(int lastKnownTurnId) {
      // The parameter lastKnownTurnId is stored in the field named lastKnownTurn.
      var request = new GetTurnsRequest {
        lastKnownTurn = lastKnownTurnId,
      };
      CallJsonRpc(this.getTurns, request);
    }

    /// <summary>
    /// Unlike most calls here, this request carries only the data string and no game or turn id.
    /// </summary>
    public void UpdateCurrentSavegame(string data) {
      var request = new UpdateCurrentSavegameRequest {
        data = data,
      };
      CallJsonRpc(this.updateCurrentSavegame, request);
    }

    public void AbortGame(int gameId) {
      var request = new AbortGameRequest {
        gameId = gameId,
      };
      CallJsonRpc(this.abortGame, request);
    }

    /// <summary>
    /// winnerId is sent as given. Nothing here checks it against the players of the game.
    /// </summary>
    public void EndGame(int gameId, int winnerId) {
      var request = new EndGameRequest {
        gameId = gameId,
        winnerId = winnerId,
      };
      CallJsonRpc(this.endGame, request);
    }

    public void SetIngameMessage(int gameId, bool receiveMails, string message) {
      var request = new SetIngameMessageRequest {
        gameId = gameId,
        receiveMails = receiveMails,
        message = message,
      };
      CallJsonRpc(this.setIngameMessage, request);
    }

    public void GetPlayers(int gameId) {
      var request = new GetPlayersRequest {
        gameId = gameId
      };
      CallJsonRpc(this.getPlayers, request);
    }
  }
}
