/*
 * Tracks the signed-in online user, their profile and the one online game being played. It drives
 * each of these through asynchronous web-service requests whose results arrive in the handlers the
 * constructor wires up. Login asks the portal for an access token, stores it in the player
 * profile, then signs in by token; a rejected token sign-in clears the saved token. Entering a
 * game replaces any current game, finds the local player, then either restores that player's
 * savegame or starts the map sent by the server. Public methods only send requests, so state and
 * events change later, when the matching completion handler runs.
 */
using System;
using System.Linq;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Missions;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Units;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.WebServices;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;

namespace GalsaNia.BW.Game.Core.Multiplayer
{
    public class MultiplayerGameManager
    {
        /// <summary>
        /// Null while signed out; both login completion handlers set it and Logout clears it, and
        /// AutoLogin and RefreshProfile check it.
        /// </summary>
        private OnlineUser _currentUser = null;
        /// <summary>
        /// Holds only the user's own games from the last GetGames reply; null until RefreshGames
        /// has completed once.
        /// </summary>
        private OnlineGameDescriptor[] _myGames;
        /// <summary>
        /// This field, _currentGameDescriptor and _currentOnlineGamePlayer describe the same
        /// entered game: enterGame_onComplete sets them and LeaveOnlineGame clears them together.
        /// </summary>
        private OnlineGame _currentOnlineGame;
        private OnlineGameDescriptor _currentGameDescriptor;
        private OnlineGamePlayer _currentOnlineGamePlayer;
        private OnlineProfile _currentUserOnlineProfile;

        private RemoteServices _web;
        private GameApplication _app;

        public event EventHandler OpenGamesChanged;
        public event EventHandler LoginChanged;
        public event EventHandler<LoginFailedEventArgs> LoginFailed;
        public event EventHandler ProfileChanged;
        public event EventHandler<OnlineGameErrorEventArgs> OnlineGameError;

        public OnlineUser CurrentUser
        {
            get { return _currentUser; }
        }

        public OnlineProfile CurrentOnlineProfile
        {
            get { return _currentUserOnlineProfile; }
        }

        public OnlineGameDescriptor[] RunningGames
        {
            get { return _myGames; }
        }

        /// <summary>
        /// True from a completed EnterGame until LeaveOnlineGame; SetIngameMessage and GetPlayers
        /// need it to be true.
        /// </summary>
        public bool IsOnlineGameRunning
        {
            get { return (_currentOnlineGame != null); }
        }

        public OnlineGame CurrentOnlineGame
        {
            get { return _currentOnlineGame; }
        }

        public OnlineGamePlayer CurrentPlayer
        {
            get { return _currentOnlineGamePlayer; }
        }

        /// <summary>
        /// Subscribes the completion and error handlers on the application's web services. Game,
        /// profile and access-token errors all go to onError, which only logs them.
        /// </summary>
        public MultiplayerGameManager(GameApplication gameApp)
        {
            _app = gameApp;
            _web = gameApp.Web;
            _web.PlayerService.login.onComplete += login_onComplete;
            _web.PlayerService.login.onError += login_onError;
            _web.PlayerService.loginByToken.onComplete += loginByToken_onComplete;
            _web.PlayerService.loginByToken.onError += loginByToken_onError;

            _web.GameService.createGame.onComplete += createGame_onComplete;
            _web.GameService.createGame.onError += onError;
            _web.GameService.getGames.onComplete += getGames_onComplete;
            _web.GameService.getGames.onError += onError;
            _web.GameService.enterGame.onComplete += enterGame_onComplete;
            _web.GameService.enterGame.onError += onError;
            _web.GameService.abortGame.onComplete += abortGame_onComplete;
            _web.GameService.abortGame.onError += onError;
            _web.GameService.setIngameMessage.onComplete += setIngameMessage_onComplete;
            _web.GameService.setIngameMessage.onError += onError;
            _web.GameService.getPlayers.onComplete += getPlayers_onComplete;
            _web.GameService.getPlayers.onError += onError;
            _web.PlayerService.getProfile.onComplete += getProfile_onComplete;
            _web.PlayerService.getProfile.onError += onError;

            _web.PortalService.getAccessToken.onComplete += getAccessToken_onComplete;
            _web.PortalService.getAccessToken.onError += onError;
        }

        /// <summary>
        /// Clears the rejected saved token and saves the profile, so AutoLogin stops retrying it
        /// until a new password login stores another one.
        /// </summary>
        private void loginByToken_onError(JsonRpcError error)
        {
            _app.Profiles.CurrentProfile.LastLoginToken = null;
            _app.Profiles.SaveProfile();
            FireLoginFailed(error.code);
        }

        private void login_onError(JsonRpcError error)
        {
            FireLoginFailed(error.code);
        }

        /// <summary>
        /// Second step of Login: the token is written to the profile and AutoLogin signs in with
        /// it, and loginByToken_onComplete saves it only after that sign-in succeeds; an
        /// unsuccessful reply is reported with error code 100.
        /// </summary>
        private void getAccessToken_onComplete(GetAccessTokenResponse response)
        {
            Logger.Log("GetAccessToken onComplete: " + response.success, LogLevel.Log);
            
            if (response.success) {
                _app.Profiles.CurrentProfile.LastLoginToken = response.access_token;
                AutoLogin();
            } else {
                FireLoginFailed(100);
            }
        }

        private void FireLoginFailed(int errorCode) {
            if (LoginFailed != null)
                LoginFailed(this, new LoginFailedEventArgs(errorCode));
        }

        /// <summary>
        /// Does nothing while signed in or when the profile lacks the email or the token; otherwise
        /// it sends both with the game version to sign in by token.
        /// </summary>
        public void AutoLogin()
        {
            if (_currentUser != null)
                return;
            if (_app.Profiles.CurrentProfile.LastEmail == null
                || _app.Profiles.CurrentProfile.LastLoginToken == null)
                return;
            _web.PlayerService.LoginByToken(_app.Profiles.CurrentProfile.LastEmail, _app.Profiles.CurrentProfile.LastLoginToken, GameApplication.Version);
        }

        /// <summary>
        /// Stores the email before the portal answers, so the later AutoLogin call can pair it with
        /// the returned token.
        /// </summary>
        public void Login(string email, string password)
        {
            _app.Profiles.CurrentProfile.LastEmail = email;
            _web.PortalService.GetAccessToken(email, password);
        }

        /// <summary>
        /// Signs out locally without a server call; clearing and saving the token keeps a later
        /// AutoLogin from signing back in.
        /// </summary>
        public void Logout()
        {
            _currentUser = null;
            _app.Profiles.CurrentProfile.LastLoginToken = null;
            _app.Profiles.SaveProfile();
            if (LoginChanged != null)
                LoginChanged(this, EventArgs.Empty);
        }

        private void login_onComplete(OnlineUser response)
        {
            _currentUser = response;
            if (LoginChanged != null) {
                GameApplication.Instance.Community.init(_currentUser);
                GameApplication.Instance.Achievements.init(_currentUser.userId);
                LoginChanged(this, EventArgs.Empty);
            }
            RefreshProfile();
        }

        /// <summary>
        /// Saving here persists the token that getAccessToken_onComplete placed in the profile, now
        /// that the server has accepted it.
        /// </summary>
        private void loginByToken_onComplete(OnlineUser response)
        {
            _currentUser = response;
            _app.Profiles.SaveProfile();
            if (LoginChanged != null) {
                GameApplication.Instance.Community.init(_currentUser);
                GameApplication.Instance.Achievements.init(_currentUser.userId);
                LoginChanged(this, EventArgs.Empty);
            }
            RefreshProfile();
        }

        /// <summary>
        /// Sends nothing while signed out; the reply is handled by getProfile_onComplete.
        /// </summary>
        public void RefreshProfile()
        {
            if (_currentUser != null)
                _web.PlayerService.GetProfile(_currentUser.userId);
        }

        /// <summary>
        /// Ignores replies for other users, so only the signed-in user's profile replaces the
        /// cached one and raises ProfileChanged.
        /// </summary>
        private void getProfile_onComplete(OnlineProfile response)
        {
            if (response.user.userId == _currentUser.userId)
            {
                _currentUserOnlineProfile = response;
                if (ProfileChanged != null)
                    ProfileChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Loads the map by GUID asynchronously and sends the request from the callback, with the
        /// map data packed by ResourceManager.PackBase64, so this call returns before anything is
        /// sent.
        /// </summary>
        public void CreateGame(string name, Guid mapGuid, OnlineGamePlayer[] players, int maxResponseTime, bool tryRanked)
        {
            _app.MapRepository.GetMapDataByGuid(mapGuid, delegate(MapData mapData) {
                _web.GameService.CreateGame(name, mapGuid, ResourceManager.PackBase64(mapData.Data), players, maxResponseTime, tryRanked);
            });
        }

        public void CreateOpenGame(string name, Guid mapGuid, OnlineGamePlayer[] players, int maxResponseTime, bool tryRanked)
        {
            _app.MapRepository.GetMapDataByGuid(mapGuid, delegate (MapData mapData)
            {
                _web.GameService.CreateOpenGame(name, mapGuid, ResourceManager.PackBase64(mapData.Data), players, maxResponseTime, tryRanked);
            });
        }

        private void createGame_onComplete(CreateGameResponse response)
        {
        }

        /// <summary>
        /// Needs an entered game, whose id selects the game the message is stored for.
        /// </summary>
        public void SetIngameMessage(bool receiveMails, string message)
        {
            _web.GameService.SetIngameMessage(_currentOnlineGame.getGameId(), receiveMails, message);
        }

        private void setIngameMessage_onComplete(SetIngameMessageResponse response)
        {
            UnityEngine.Debug.Log("Message set? " + response.result);
        }

        public void GetPlayers()
        {
            _web.GameService.GetPlayers(_currentOnlineGame.getGameId());
        }

        private void getPlayers_onComplete(GetPlayersResponse response)
        {
        }

        /// <summary>
        /// The game becomes current only when enterGame_onComplete runs.
        /// </summary>
        public void EnterGame(int gameId)
        {
            _web.GameService.EnterGame(gameId);
        }

        private void enterGame_onComplete(EnterGameResponse response)
        {
            // Closes any previously entered game first, so only one OnlineGame is open at a time.
            LeaveOnlineGame();
            _currentGameDescriptor = response.game;
            _currentOnlineGame = new OnlineGame(this, _app.Game, _currentGameDescriptor, _app.Web, _app.Resources);

            // Find my own role in the game
            foreach (var player in response.players) {
                // If several entries match, the last one wins; with no match the player stays null
                // and no savegame is looked for.
                if (_currentUser.userId == player.userId) {
                    _currentOnlineGamePlayer = player;
                }
            }

            // When LoadSaveGame refuses the savegame and returns false, the code falls through and
            // starts the server's map from scratch.
            bool hasSaveGame = false;
            if (_currentOnlineGamePlayer != null && _currentOnlineGamePlayer.savegame != null)
                hasSaveGame = LoadSaveGame(_currentOnlineGamePlayer.savegame);

            if (!hasSaveGame)
            {
                IGraphSerializer mapData = null;
                if (response.mapData != null)
                    mapData = ResourceManager.UnpackBase64(response.mapData, "battleworldsmap");

                // While train content is inactive, a map whose first grounds node text contains
                // "|256" gets an error log instead of being started.
                if (!GameApplication.TrainContentActive && mapData.GetChildNode("grounds", 0).Text.Contains("|256"))
                {
                    UnityEngine.Debug.LogError("Cannot start map because it contains trains.");
                }
                else
                    startMap(response, mapData);
            }
        }

        /// <summary>
        /// Builds one Player per server entry: the signed-in user becomes Human and every other
        /// entry RemoteHuman. AlliedTeams lists the team number of each other entry on the same
        /// team; for example, A and B on team 1 and C on team 2 give A and B [1] and C an empty
        /// array. The server game id is passed on as uint.
        /// </summary>
        private void startMap(EnterGameResponse response, IGraphSerializer mapData)
        {
            var players = new System.Collections.Generic.List<Player>();

            foreach (var player in response.players)
            {
                var playertype = (_currentUser.userId == player.userId) ? PlayerType.Human : PlayerType.RemoteHuman;
                var newplayer = new Player(player.team, playertype);
                newplayer.Name = player.name;
                newplayer.AlliedTeams = response.players.Where(each => each.team == player.team && !(each.playerId == player.playerId)).Select(each => each.team).ToArray();
                newplayer.Color = Pixelpracht.Drawing.Color.FromHexString(player.color);
                players.Add(newplayer);
            }

            _app.StateHandler.StartOnlineGame(mapData, players, (uint)response.game.gameId);
        }

        /// <summary>
        /// Needs an entered game; the mission ends only once the server confirms the abort.
        /// </summary>
        public void AbortOnlineGame()
        {
            _web.GameService.AbortGame(_currentGameDescriptor.gameId);
        }

        private void abortGame_onComplete(AbortGameResponse response)
        {
            // A confirmed abort ends the current mission as failed for the last local human's
            // team.
            if (response.success)
                _app.Game.Mission.EndMission(new MissionFailed(_app.Game.Processor.LastLocalHuman.Team));
        }

        /// <summary>
        /// Does nothing when no game is entered; otherwise closes the game and clears the
        /// descriptor, the game and the local player together.
        /// </summary>
        public void LeaveOnlineGame()
        {
            if (_currentOnlineGame != null)
            {
                _currentGameDescriptor = null;
                _currentOnlineGame.Close();
                _currentOnlineGame = null;
                _currentOnlineGamePlayer = null;
            }
        }

        /// <summary>
        /// Returns false when no game is entered, otherwise whatever the current game reports.
        /// </summary>
        public bool IsSending()
        {
            if (_currentOnlineGame == null)
                return false;
            return _currentOnlineGame.IsSending();
        }

        /// <summary>
        /// Returns true only when the "savegame" node was handed to LoadOnlineGame; the train check
        /// reads the grounds under savegame/map.
        /// </summary>
        private bool LoadSaveGame(OnlineGameSavegame savegame)
        {
            IGraphSerializer savegameData = ResourceManager.UnpackBase64(savegame.data, "battleworldsdata");
            if (!GameApplication.TrainContentActive && savegameData.GetChildNode("savegame/map/grounds", 0).Text.Contains("|256"))
            {
                UnityEngine.Debug.LogError("Cannot start map because it contains trains.");
                return false;
            }
            else
            {
                _app.StateHandler.LoadOnlineGame(savegameData.GetChildNode("savegame"));
                return true;
            }
        }

        /// <summary>
        /// Lets the current OnlineGame, which receives this manager in its constructor, pass error
        /// messages to OnlineGameError subscribers.
        /// </summary>
        public void OnOnlineGameError(string errorMessage)
        {
            if (OnlineGameError != null)
                OnlineGameError(this, new OnlineGameErrorEventArgs(errorMessage));
        }

        public void RefreshGames()
        {
            _web.GameService.GetGames();
        }

        /// <summary>
        /// Keeps only myGames from the reply, then raises OpenGamesChanged.
        /// </summary>
        private void getGames_onComplete(GetGamesResponse response)
        {
            _myGames = response.myGames;
            if (OpenGamesChanged != null)
                OpenGamesChanged(this, EventArgs.Empty);
        }

        private void onError(JsonRpcError error)
        {
            Logger.Log(error);
        }

        /// <summary>
        /// Passes the time step to the current game and does nothing between games.
        /// </summary>
        internal void Update(float dtime)
        {
            if (_currentOnlineGame != null)
                _currentOnlineGame.Update(dtime);
        }

        /// <summary>
        /// Sums UnitsDestroyed for the local player's team over every logged round; for example,
        /// rounds with 2, 0 and 3 give 5. Returns 0 when there is no entered player or no rounds.
        /// </summary>
        internal int GetCurrentGameValue()
        {
            int gameValue = 0;
            if (_currentOnlineGamePlayer == null)
                return gameValue;
            if (!_app.Game.GameLog.Rounds.Any())
                return gameValue;
            return _app.Game.GameLog.Rounds.Select(r => r.TeamStates[_currentOnlineGamePlayer.team].UnitsDestroyed).Sum();
        }

    }
}
