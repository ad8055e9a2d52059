/*
 * Runs a chat session for the current multiplayer user as a small state machine. Login opens a
 * server connection, the Connected callback registers with the server, and the server's welcome
 * reply marks the session logged in. Failed connects, disconnects and protocol errors all end in
 * one teardown handler that resets State and drops the connection object, so the next Login starts
 * on a new socket. Every State assignment is reported to StateChanged, and protocol errors go out
 * through ChatError before the session is logged out.
 */
using System.Collections.Generic;
using LitJson;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Multiplayer;
using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Core.Chat
{
    public class ChatConnection
    {
        private GameApplication _gameApp;
        private MultiplayerGameManager _multiplayer;
        private GalsaNiaServerConnection _galsaNiaServerConnection;
        private GalsaNiaIrcProtocol _galsaNiaIRCprotocol;

        /// <summary>
        /// Channels are cached by name and cleared on each login, because every IrcChannel keeps
        /// the protocol object it was created with.
        /// </summary>
        private Dictionary<string, IrcChannel> _channels = new Dictionary<string,IrcChannel>();

        public enum ChatState
        {
            disconnected,
            connecting,
            connected,
            loggedIn
        }
        public delegate void StateChangeHandler(ChatState state);
        public event StateChangeHandler StateChanged
        {
            add
            {
                StateChangedInvoker += value;
            }
            remove
            {
                StateChangedInvoker -= value;
            }
        }
        private StateChangeHandler StateChangedInvoker;

        public event GeneralErrorHandler ChatError
        {
            add
            {
                ChatErrorInvoker += value;
            }
            remove
            {
                ChatErrorInvoker -= value;
            }
        }
        private GeneralErrorHandler ChatErrorInvoker;

        public ChatState State
        {
            get
            {
                return _state;
            }
            // Fires StateChanged on every assignment, even an unchanged value. For example,
            // chatLogout sets disconnected and then the disconnect handler sets it again, so
            // subscribers see it twice.
            private set
            {
                _state = value;
                if (StateChangedInvoker != null)
                    StateChangedInvoker(_state);
            }
        }
        private ChatState _state = ChatState.disconnected;

        public ChatConnection(GameApplication gameApp)
        {
            _gameApp = gameApp;
            _multiplayer = _gameApp.Multiplayer;
        }

        ~ChatConnection()
        {
            if (_galsaNiaServerConnection != null)
            {
                _galsaNiaServerConnection.Close();
            }
        }

        /// <summary>
        /// Only acts from the disconnected state; calls while connecting, connected or logged in
        /// are ignored. With no connection object it opens one and login follows from the Connected
        /// callback; otherwise it registers on the existing connection.
        /// </summary>
        public void Login()
        {
            if (State != ChatState.disconnected)
                return;
            if (_galsaNiaServerConnection == null)
                connectToServer();
            else
                chatLogin();
        }

        /// <summary>
        /// Does nothing until the welcome reply has arrived, so a session that is still connecting
        /// is not cancelled by this call.
        /// </summary>
        public void Logout()
        {
            if (State == ChatState.loggedIn)
                chatLogout();
        }

        /// <summary>
        /// Returns null until chatLogin has created the protocol object. Asking for the same name
        /// again reuses the cached channel and calls Join on it again.
        /// </summary>
        public IrcChannel JoinChannel(string name)
        {
            if (_galsaNiaIRCprotocol == null)
            {
                return null;
            }
            IrcChannel channel;
            if (_channels.ContainsKey(name))
                channel = _channels[name];
            else
            {
                channel = new IrcChannel(_galsaNiaIRCprotocol);
                channel.name = name;
                _channels.Add(name, channel);
            }
            channel.Join();
            return channel;
        }

        public void SendMessage(string receiver, string message)
        {
            if (_galsaNiaIRCprotocol == null)
                return;
            _galsaNiaIRCprotocol.SendPrivateMessage(receiver, message);
        }
        private void connectToServer()
        {
            Logger.Log("Connect to chat server", LogLevel.Log);
            _galsaNiaServerConnection = new GalsaNiaServerConnection();

            State = ChatState.connecting;
            // ConnectionFailed and Disconnected share one handler, so a failed attempt tears down
            // the same way as a dropped link.
            _galsaNiaServerConnection.Connected += _galsaNiaServerConnection_Connected;
            _galsaNiaServerConnection.ConnectionFailed += _galsaNiaServerConnection_Disconnected;
            _galsaNiaServerConnection.Disconnected += _galsaNiaServerConnection_Disconnected;
            // GAME_CHAT overrides the server as host:port. A value without a colon, or with a
            // non-numeric port, makes the indexing or int.Parse throw.
            string[] address = (System.Environment.GetEnvironmentVariable("GAME_CHAT") ?? "203.0.113.10:6667").Split(':');
            _galsaNiaServerConnection.Connect(address[0], int.Parse(address[1]));
        }

        private void chatLogin()
        {
            if (_galsaNiaServerConnection == null)
            {
                connectToServer();
                return;
            }
            // Without a current user there is no nick to register, so the socket is closed
            // instead.
            if (_multiplayer.CurrentUser == null)
            {
                _galsaNiaServerConnection.Close();
                return;
            }
            Logger.Log("Login to chat", LogLevel.Log);

            _galsaNiaIRCprotocol = new GalsaNiaIrcProtocol(_galsaNiaServerConnection);
            _channels.Clear();
            _galsaNiaIRCprotocol.GeneralError += _galsaNiaIRCprotocol_GeneralError;
            _galsaNiaIRCprotocol.NoSuchNickError += _galsaNiaIRCprotocol_NoSuchNickError;
            _galsaNiaIRCprotocol.DisplayMessage += _galsaNiaIRCprotocol_DisplayMessage;
            _galsaNiaIRCprotocol.WelcomeReceived += _galsaNiaIRCprotocol_WelcomeReceived;

            OnlineUser onlineUser = _multiplayer.CurrentUser;
            string nick = onlineUser.name;

            // Registration is sent as PASS, NICK, USER, the order IRC expects. The user name comes
            // from the user id, e.g. id 42 gives player_42.
            _galsaNiaIRCprotocol.Pass("CHAT_PASSWORD_PLACEHOLDER");
            _galsaNiaIRCprotocol.Nick(nick);
            _galsaNiaIRCprotocol.User("player_" + onlineUser.userId, System.Net.Dns.GetHostName(), "server", nick);
        }
        private void chatLogout()
        {
            Logger.Log("Logout from chat", LogLevel.Log);
            // State drops to disconnected first. The handlers are then detached so that later
            // events from the old protocol object, such as a GeneralError that would re-enter this
            // method, no longer reach this instance.
            State = ChatState.disconnected;

            if (_galsaNiaIRCprotocol != null)
            {
                _galsaNiaIRCprotocol.GeneralError -= _galsaNiaIRCprotocol_GeneralError;
                _galsaNiaIRCprotocol.NoSuchNickError -= _galsaNiaIRCprotocol_NoSuchNickError;
                _galsaNiaIRCprotocol.DisplayMessage -= _galsaNiaIRCprotocol_DisplayMessage;
                _galsaNiaIRCprotocol.WelcomeReceived -= _galsaNiaIRCprotocol_WelcomeReceived;
                _galsaNiaIRCprotocol = null;
            }
            if (_galsaNiaServerConnection != null)
            {
                _galsaNiaServerConnection.Close();
                // Reuses the disconnect handler to detach the connection events and null the
                // field, which makes the next Login reconnect from scratch.
                _galsaNiaServerConnection_Disconnected();
            }
        }

        private void _galsaNiaServerConnection_Connected()
        {
            State = ChatState.connected;
            chatLogin();
        }
        private void _galsaNiaServerConnection_Disconnected()
        {
            State = ChatState.disconnected;
            if (_galsaNiaServerConnection != null)
            {
                _galsaNiaServerConnection.Connected -= _galsaNiaServerConnection_Connected;
                _galsaNiaServerConnection.ConnectionFailed -= _galsaNiaServerConnection_Disconnected;
                _galsaNiaServerConnection.Disconnected -= _galsaNiaServerConnection_Disconnected;
                _galsaNiaServerConnection.Close();
                _galsaNiaServerConnection = null;
            }
        }

        /// <summary>
        /// Subscribers hear of the error first; then the whole session is logged out and the
        /// connection is dropped.
        /// </summary>
        private void _galsaNiaIRCprotocol_GeneralError(string error)
        {
            if (ChatErrorInvoker != null)
                ChatErrorInvoker(error);
            chatLogout();
        }
        private void _galsaNiaIRCprotocol_NoSuchNickError(string nick)
        {

        }
        private void _galsaNiaIRCprotocol_DisplayMessage(string message)
        {
        }
        /// <summary>
        /// This is the only place State becomes loggedIn, which Logout requires.
        /// </summary>
        private void _galsaNiaIRCprotocol_WelcomeReceived()
        {
            State = ChatState.loggedIn;
        }
    }
}
