/*
 * Converts a line-based IRC chat protocol into C# events and builds the outgoing command lines.
 * The constructor subscribes to the server connection's MessageReceived and fills a map from
 * command words and three-digit reply numerics to handler methods. Every incoming line goes
 * through ParseMessage, which splits it into prefix, command and parameters and calls the mapped
 * handler; the handler then raises the matching public event. Outgoing methods join a command and
 * its parameters with spaces and queue the text on the same connection. Nick stores the local
 * nickname, and SendPrivateMessage uses it to build a prefixed copy of each sent message, which it
 * also parses locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using GalsaNia.BW.Game.Core.Model;
using UnityEngine;

namespace GalsaNia.BW.Game.Core.Chat
{
	public class GalsaNiaIrcProtocol
	{
		#region IRC Command Constants
		/// <summary>
		/// These are characters for use inside a regex character class: [ ] \ ` _ ^ { } |. They are
		/// escaped so they stay literal. ParseMessage adds them to the allowed characters for
		/// prefixes and commands.
		/// </summary>
		public const string REGEX_SPECIAL = "\\[\\]\\\\`_\\^{}\\|";

		public const string IRC_LINE_TERMINATOR = "\r\n";
		/// <summary>
		/// A leading colon marks the sender prefix of a line. SendPrivateMessage puts it before the
		/// local nickname when it builds its local copy.
		/// </summary>
		public const string PREFIX_INDICATOR = ":";
		public const string COMMAND_PASSWORD = "PASS";

		// Connection Registration
		public const string COMMAND_NICK = "NICK";
		public const string COMMAND_USER = "USER";

		// Keep Alive
		public const string COMMAND_PING = "PING";

		// Channel Management
		public const string COMMAND_NAMES = "NAMES";

		// Keep Alive
		public const string COMMAND_PONG = "PONG";

		// Channel Management
		public const string COMMAND_LIST = "LIST";
		public const string COMMAND_JOIN = "JOIN";
		public const string COMMAND_PART = "PART";
		public const string COMMAND_QUIT = "QUIT";
		public const string COMMAND_NOTICE = "NOTICE";

		// Sending Messages
		public const string COMMAND_PRIVATE_MESSAGE = "PRIVMSG";

		public const string COMMAND_ERROR = "ERROR";

		// Reply Numerics - http://www.irchelp.org/irchelp/rfc/ chapter 6
		public const string REPLY_WELCOME = "001";
		public const string REPLY_YOURHOST = "002";
		public const string REPLY_CREATED = "003";
		public const string REPLY_MYINFO = "004";
		public const string REPLY_BOUNCE = "005";

		/// <summary>
		/// The handler reads the second parameter of this reply as the id and forwards only that
		/// value.
		/// </summary>
		public const string REPLY_UNIQUE_ID = "042";
		public const string REPLY_HIGHEST_CONNECTION_COUNT = "250";

		public const string REPLY_LIST_USERCLIENTS = "251";
		public const string REPLY_LIST_USERCHANNELS = "254";
		public const string REPLY_LIST_USERME = "255";

		public const string REPLY_CURRENT_LOCAL_USERS = "265";
		public const string REPLY_CURRENT_GLOBAL_USERS = "266";

		public const string REPLY_LIST_START = "321";
		public const string REPLY_LIST = "322";
		public const string REPLY_LISTEND = "323";

		public const string REPLY_NAME_REPLY = "353";
		public const string REPLY_END_OF_NAMES = "366";

		// Error Numerics - http://www.irchelp.org/irchelp/rfc/ chapter 5
		public const string ERROR_NO_SUCH_NICK = "401";
		public const string ERROR_UNKNOWN_COMMAND = "421";
		public const string ERROR_NO_MOTD = "422";
		public const string ERROR_NO_NICKNAME_GIVEN = "431";
		public const string ERROR_NOT_ENOUGH_PARAMETERS = "461";
		public const string ERROR_PASSWORD_INCORRECT = "464";
		#endregion IRC Command Constants

		#region Event Definitions
		/// <summary>
		/// Each event keeps its subscribers in a private delegate field through explicit add and
		/// remove accessors. The handlers test and invoke these fields directly.
		/// </summary>
		private DisplayMessageHandler DisplayMessageInvoker;
		public event DisplayMessageHandler DisplayMessage
		{
			add { DisplayMessageInvoker += value; }
			remove { DisplayMessageInvoker -= value; }
		}

		private NotificationReceivedHandler NotificationReceivedInvoker;
		public event NotificationReceivedHandler NotificationReceived
		{
			add { NotificationReceivedInvoker += value; }
			remove { NotificationReceivedInvoker -= value; }
		}

		private WelcomeReceivedHandler WelcomeReceivedInvoker;
		public event WelcomeReceivedHandler WelcomeReceived
		{
			add { WelcomeReceivedInvoker += value; }
			remove { WelcomeReceivedInvoker -= value; }
		}

		// other events
		private ChannelReceivedHandler ChannelReceivedInvoker;
		public event ChannelReceivedHandler ChannelReceived
		{
			add { ChannelReceivedInvoker += value; }
			remove { ChannelReceivedInvoker -= value; }
		}

		private UserChannelEventHandler UserJoinedChannelInvoker;
		public event UserChannelEventHandler UserJoinedChannel
		{
			add { UserJoinedChannelInvoker += value; }
			remove { UserJoinedChannelInvoker -= value; }
		}

		private UserChannelEventHandler UserPartedChannelInvoker;
		public event UserChannelEventHandler UserPartedChannel
		{
			add { UserPartedChannelInvoker += value; }
			remove { UserPartedChannelInvoker -= value; }
		}

		private UserChangedNickNameHandler UserChangedNickNameInvoker;
		public event UserChangedNickNameHandler UserChangedNickName
		{
			add { UserChangedNickNameInvoker += value; }
			remove { UserChangedNickNameInvoker -= value; }
		}

		private EndOfChannelListHandler EndOfChannelListInvoker;
		public event EndOfChannelListHandler EndOfChannelList
		{
			add { EndOfChannelListInvoker += value; }
			remove { EndOfChannelListInvoker -= value; }
		}

		private UserReceivedHandler UserReceivedInvoker;
		public event UserReceivedHandler UserReceived
		{
			add { UserReceivedInvoker += value; }
			remove { UserReceivedInvoker -= value; }
		}

		private UsersReceivedHandler UsersReceivedInvoker;
		public event UsersReceivedHandler UsersReceived
		{
			add { UsersReceivedInvoker += value; }
			remove { UsersReceivedInvoker -= value; }
		}

		private EndOfUserListHandler EndOfUserListInvoker;
		public event EndOfUserListHandler EndOfUserList
		{
			add { EndOfUserListInvoker += value; }
			remove { EndOfUserListInvoker -= value; }
		}

		private ChannelReceivedNewMessageHandler ChannelReceivedNewMessageInvoker;
		public event ChannelReceivedNewMessageHandler ChannelReceivedNewMessage
		{
			add { ChannelReceivedNewMessageInvoker += value; }
			remove { ChannelReceivedNewMessageInvoker -= value; }
		}

		private UniqueIdReceivedHandler UniqueIdReceivedInvoker;
		public event UniqueIdReceivedHandler UniqueIdReceived
		{
			add { UniqueIdReceivedInvoker += value; }
			remove { UniqueIdReceivedInvoker -= value; }
		}

		private UserReceivedNewMessageHandler UserReceivedNewMessageInvoker;
		public event UserReceivedNewMessageHandler UserReceivedNewMessage
		{
			add { UserReceivedNewMessageInvoker += value; }
			remove { UserReceivedNewMessageInvoker -= value; }
		}

		private GeneralErrorHandler GeneralErrorInvoker;
		public event GeneralErrorHandler GeneralError
		{
			add { GeneralErrorInvoker += value; }
			remove { GeneralErrorInvoker -= value; }
		}

		private CurrentUserCountHandler CurrentLocalUserCountInvoker;
		public event CurrentUserCountHandler CurrentLocalUserCount
		{
			add { CurrentLocalUserCountInvoker += value; }
			remove { CurrentLocalUserCountInvoker -= value; }
		}

		private CurrentUserCountHandler CurrentGlobalUserCountInvoker;
		public event CurrentUserCountHandler CurrentGlobalUserCount
		{
			add { CurrentGlobalUserCountInvoker += value; }
			remove { CurrentGlobalUserCountInvoker -= value; }
		}

		private HighestConnectionCountHandler HighestConnectionCountInvoker;
		public event HighestConnectionCountHandler HighestConnectionCount
		{
			add { HighestConnectionCountInvoker += value; }
			remove { HighestConnectionCountInvoker -= value; }
		}

		private NoSuchNickErrorHandler NoSuchNickErrorInvoker;
		public event NoSuchNickErrorHandler NoSuchNickError
		{
			add { NoSuchNickErrorInvoker += value; }
			remove { NoSuchNickErrorInvoker -= value; }
		}

		private UnknownCommandErrorHandler UnknownCommandErrorInvoker;
		public event UnknownCommandErrorHandler UnknownCommandError
		{
			add { UnknownCommandErrorInvoker += value; }
			remove { UnknownCommandErrorInvoker -= value; }
		}

		private NotEnoughParametersErrorHandler NotEnoughParametersErrorInvoker;
		public event NotEnoughParametersErrorHandler NotEnoughParametersError
		{
			add { NotEnoughParametersErrorInvoker += value; }
			remove { NotEnoughParametersErrorInvoker -= value; }
		}

		private PasswordIncorrectErrorHandler PasswordIncorrectErrorInvoker;
		public event PasswordIncorrectErrorHandler PasswordIncorrectError
		{
			add { PasswordIncorrectErrorInvoker += value; }
			remove { PasswordIncorrectErrorInvoker -= value; }
		}
		#endregion Event Definitions

		#region Properties and Members
		/// <summary>
		/// Keys must equal the parsed command text exactly, and the default comparer is
		/// case-sensitive. ParseMessage drops any line whose command has no entry in this map.
		/// </summary>
		private Dictionary<string, IrcCommandHandler> commandHandlerMap;

		/// <summary>
		/// This one connection receives every incoming line and queues every outgoing one.
		/// HandleErrorCommand closes it.
		/// </summary>
		private GalsaNiaServerConnection serverConnection;

		/// <summary>
		/// This flag turns on the warnings for unmapped commands and short parameter lists.
		/// HandleErrorCommand logs its error whether or not the flag is set.
		/// </summary>
		public bool debugLogging = false;

		/// <summary>
		/// Only Nick sets this field, so it stays null until Nick is called. HandleNickCommand
		/// raises an event but does not change it.
		/// </summary>
		private string localNickname;
		#endregion Properties and Members

		public GalsaNiaIrcProtocol(GalsaNiaServerConnection serverConnection)
		{
			this.serverConnection = serverConnection;
			this.serverConnection.MessageReceived += this.HandleMessageReceived;

			InitializeCommandHandlerMap();
		}

		private void InitializeCommandHandlerMap()
		{
			// Dictionary.Add throws on a duplicate key, so each code can be registered only once.
			// Several numerics share HandleServerMessage.
			this.commandHandlerMap = new Dictionary<string, IrcCommandHandler>();

			// commands
			this.commandHandlerMap.Add(COMMAND_PING, this.HandlePingCommand);
			this.commandHandlerMap.Add(COMMAND_NICK, this.HandleNickCommand);
			this.commandHandlerMap.Add(COMMAND_JOIN, this.HandleJoinCommand);
			this.commandHandlerMap.Add(COMMAND_PART, this.HandlePartCommand);
			this.commandHandlerMap.Add(COMMAND_PRIVATE_MESSAGE, this.HandlePrivateMessageCommand);
			this.commandHandlerMap.Add(COMMAND_NOTICE, this.HandleNoticeCommand);
			this.commandHandlerMap.Add(COMMAND_QUIT, this.HandleQuitCommand);
			this.commandHandlerMap.Add(COMMAND_ERROR, this.HandleErrorCommand);

			// replies to client
			// generic server responses 
			this.commandHandlerMap.Add(REPLY_WELCOME, this.HandleWelcomeReply);
			this.commandHandlerMap.Add(REPLY_YOURHOST, this.HandleServerMessage);
			this.commandHandlerMap.Add(REPLY_CREATED, this.HandleServerMessage);
			// 004 and 005 carry many separate tokens rather than one trailing text.
			// HandleParameterList therefore joins every parameter after the recipient.
			this.commandHandlerMap.Add(REPLY_MYINFO, this.HandleParameterList);
			this.commandHandlerMap.Add(REPLY_BOUNCE, this.HandleParameterList);
			this.commandHandlerMap.Add(REPLY_UNIQUE_ID, this.HandleUniqueIdReply);

			this.commandHandlerMap.Add(REPLY_CURRENT_LOCAL_USERS, this.HandleCurrentLocalUsersReply);
			this.commandHandlerMap.Add(REPLY_CURRENT_GLOBAL_USERS, this.HandleCurrentGlobalUsersReply);
			this.commandHandlerMap.Add(REPLY_HIGHEST_CONNECTION_COUNT, this.HandleHighestConnectionCountReply);

			// list replies
			this.commandHandlerMap.Add(REPLY_LIST_START, this.HandleListStartReply);
			this.commandHandlerMap.Add(REPLY_LIST_USERCLIENTS, this.HandleServerMessage); //("There are %d uses on %d servers.")
			this.commandHandlerMap.Add(REPLY_LIST_USERCHANNELS, this.HandleServerMessage);
			this.commandHandlerMap.Add(REPLY_LIST_USERME, this.HandleServerMessage);
			this.commandHandlerMap.Add(REPLY_LIST, this.HandleListReply);
			this.commandHandlerMap.Add(REPLY_LISTEND, this.HandleListEndReply);

			// names replies
			this.commandHandlerMap.Add(REPLY_NAME_REPLY, this.HandleNameReply);
			this.commandHandlerMap.Add(REPLY_END_OF_NAMES, this.HandleNameListEndReply);

			// generic server error responses
			this.commandHandlerMap.Add(ERROR_NO_SUCH_NICK, this.HandleErrorNoSuchNick);
			// 422 is shown as ordinary server text rather than raised as an error event.
			this.commandHandlerMap.Add(ERROR_NO_MOTD, this.HandleServerMessage);
			this.commandHandlerMap.Add(ERROR_UNKNOWN_COMMAND, this.HandleErrorUnknownCommand);
			this.commandHandlerMap.Add(ERROR_NOT_ENOUGH_PARAMETERS, this.HandleErrorNotEnoughParameters);
			this.commandHandlerMap.Add(ERROR_PASSWORD_INCORRECT, this.HandleErrorPasswordIncorrect);
		}


		// events

		/// <summary>
		/// Send a connection PASS-message to the server. Should only be sent if necessary.
		/// <example>pass("MyServerPassword");</example>
		/// </summary>
		/// <param name="password">The server password to be sent.</param>
		public void Pass(string password)
		{
			SendIRCMessage(COMMAND_PASSWORD, new string[] { password });
		}

		/// <summary>
		/// Send a connection NICK-message to the server. Must be sent.
		/// <example>nick("MyNickName");</example>
		/// </summary>
		/// <param name="nickName">The preferred nickname to be sent.</param>
		public void Nick(string nickName)
		{
			// The nickname is stored before it is sent, so later SendPrivateMessage copies carry
			// the requested name even if the server assigns another one.
			localNickname = nickName;
			SendIRCMessage(COMMAND_NICK, new string[] { nickName });
		}

		/// <summary>
		/// Send a connection USER-message to the server. Must be sent.
		/// <example>user("someuser", "client.example", "irc.example", "Some User");</example>
		/// </summary>
		/// <param name="userName">The username to be sent.</param>
		/// <param name="host">The host name to be sent.</param>
		/// <param name="server">The server name to be sent.</param>
		/// <param name="realName">The real name(nick name) to be sent.</param>
		public void User(string userName, string host, string server, string realName)
		{
			// The leading colon makes realName the trailing parameter, so it may contain spaces.
			// Example: "USER someuser client.example irc.example :Some User".
			SendIRCMessage(COMMAND_USER, new string[] { userName, host, server, ":" + realName });
		}

		/// <summary>
		/// Replies to PING request from server. Must be sent, preferably while processing PING request.
		/// <example>pong("irc.example");</example>
		/// </summary>
		/// <param name="token">Should be the token sent with the PING request.</param>
		public void Pong(string token)
		{
			SendIRCMessage(COMMAND_PONG, new string[] { token });
		}

		/// <summary>
		/// List all channels from server.
		/// <example>list();</example>
		/// </summary>
		public void List()
		{
			// The server answers with 321, then one 322 per channel (raised as ChannelReceived),
			// then 323 (raised as EndOfChannelList).
			SendIRCMessage(COMMAND_LIST);
		}

		/// <summary>
		/// List all users currently on the channel.
		/// <example>names(channel);</example>
		/// </summary>
		/// <param name="channel">The channel whose users should be listed.</param>
		public void Names(IrcChannel channel)
		{
			// The whole command is built as one string. SendIRCMessage sends it unchanged because
			// there are no extra parameters. The replies arrive as 353 and then 366.
			SendIRCMessage("NAMES " + channel.name);
		}

		/// <summary>
		/// Joins channel(s) on server.
		/// <example>join("#MYCHANNELNAME,#MYOTHERCHANNELNAME");</example>
		/// </summary>
		/// <param name="channel">Channel(s) to join, separate multiple channels by comma.</param>
		public void Join(IrcChannel channel)
		{
			SendIRCMessage("JOIN " + channel.name);
		}

		/// <summary>
		/// Leave channel(s).
		/// <example>part("#MYCHANNELNAME,#MYOTHERCHANNELNAME");</example>
		/// </summary>
		/// <param name="channel">Channels to leave, separate multiple channels by comma.</param>
		public void Part(IrcChannel channel)
		{
			SendIRCMessage("PART " + channel.name);
		}

		/// <summary>
		/// Send a private message (or notice without reply) to channel or user.
		/// <example>privateMessage("#MYCHANNERLNAME", "This is the message.");</example>
		/// </summary>
		/// <param name="target">Channel(s) or user(s) to recieve message, separate multiple targets by comma.</param>
		/// <param name="message">Message to send.</param>
		public void SendPrivateMessage(string target, string message)
		{
			// With localNickname "Player1", target "#lobby" and message "hi", this builds
			// ":Player1 PRIVMSG #lobby :hi".
			string privmsg = PREFIX_INDICATOR + this.localNickname + " " +
				COMMAND_PRIVATE_MESSAGE + " " + target + " :" + message;
			SendIRCMessage(privmsg);

			// The same line is parsed locally, so the sender's own message raises
			// ChannelReceivedNewMessage or UserReceivedNewMessage like an incoming one. Here the
			// prefix is ":Player1" and the parameters are "#lobby" and ":hi".
			ParseMessage(privmsg);
		}

		/// <summary>
		/// Joins the command and its parameters with single spaces and adds no line terminator.
		/// Example: ("PONG", ":irc.example") gives "PONG :irc.example". With no parameters, the
		/// command string is sent as is.
		/// </summary>
		private void SendIRCMessage(string command, params string[] parameters)
		{
			string message = command;

			if (parameters.Length > 0)
			{
				for (int i = 0; i < parameters.Length; i++)
				{
					message += " " + parameters[i];
				}
			}

			SendRawMessage(message);
		}

		/// <summary>
		/// The text goes to the connection's queue without change. This public method lets callers
		/// send lines that the builder methods do not cover.
		/// </summary>
		public void SendRawMessage(string message)
		{
			this.serverConnection.QueueMessage(message);
		}

		private void HandleMessageReceived(string message)
		{
			ParseMessage(message);
		}

		public void ParseMessage(string message)
		{
			// TrimEnd removes the trailing CR/LF and spaces, so the last parameter does not carry
			// them.
			string trimedMessage = message.TrimEnd();
			// Matches from the start of the line. The optional prefix is a colon, a run of word
			// characters, digits, . - @ ! ~ and the special characters, and one whitespace. The
			// command is a run of word or special characters. Example: ":nick!user@host PRIVMSG #c
			// :hi" matches ":nick!user@host PRIVMSG". If nothing matches, the result is an empty
			// string, which has no handler.
			string commandResponseComponents = Regex.Match(trimedMessage, "^(" + PREFIX_INDICATOR + @"[\w\d\.\-@!~" + REGEX_SPECIAL + @"]+\s)?[\w" + REGEX_SPECIAL + "]+").ToString();

			// The command class contains no whitespace. So a space inside the match can only be
			// the one after the prefix, and -1 means there is no prefix.
			int endOfPrefix = commandResponseComponents.IndexOf(' ');

			// The prefix keeps its leading colon, so the handlers strip it with Substring(1).
			string prefix = endOfPrefix != -1 ? commandResponseComponents.Substring(0, endOfPrefix) : null;
			string command = endOfPrefix != -1 ? commandResponseComponents.Substring(endOfPrefix + 1, commandResponseComponents.Length - endOfPrefix - 1) : commandResponseComponents;
			// The parameters start one character after the match, skipping the separator. Example:
			// "PING :irc.example" matches "PING", which leaves ":irc.example". A line that ends at
			// the command leaves an empty string.
			string parameterLine = trimedMessage.Length > commandResponseComponents.Length + 1
				? trimedMessage.Substring(commandResponseComponents.Length + 1)
				: "";

			// The ":" alternative is tried first, so a token that begins with a colon takes the
			// rest of the line, spaces included, as one parameter. Other tokens are single
			// non-space runs. The colon stays in the value. Example: "me #lobby :hello there"
			// gives "me", "#lobby" and ":hello there".
			MatchCollection parameterMatch = Regex.Matches(parameterLine, @"(:.+)|(\S+)");
			string[] parameters = new string[parameterMatch.Count];

			int i = 0;
			foreach (Match m in parameterMatch)
			{
				parameters[i++] = m.ToString();
			}

			if (!this.commandHandlerMap.ContainsKey(command))
			{
				if (this.debugLogging == true)
					Debug.LogWarning("Can't find handler function for command " + command + " in map. No handler function registered.");
				return;
			}

			IrcCommandHandler method = this.commandHandlerMap[command];
			// Handlers get the prefix, or null when the line has none, and a parameter array that
			// may be empty.
			method(prefix, parameters);
		}

		/// <summary>
		/// Returns true when at least count parameters are present. Otherwise it returns false,
		/// after a warning when debugLogging is on, so the caller can return before indexing.
		/// </summary>
		private bool HasParameters(string[] parameters, int count)
		{
			if (parameters.Length >= count)
				return true;

			if (this.debugLogging == true)
				Debug.LogWarning("Expected at least " + count + " parameters, got " + parameters.Length + ".");
			return false;
		}

		#region Command Handling Functions
		///
		/// Handles incoming PING-request from server.
		/// On PING-request, should answer with a PONG-message.
		/// 
		/// Like <code>PING :irc.example</code>.
		/// 
		private void HandlePingCommand(string prefix, string[] parameters)
		{
			// Exactly one parameter is required. For "PING :irc.example" that parameter is
			// ":irc.example", and it is echoed with its colon, giving "PONG :irc.example".
			if (parameters.Length != 1)
			{
				if (this.debugLogging == true)
					Debug.LogError("Invalid call of PONG command, expected 1 parameter, got " + parameters.Length + ".");
				return;
			}

			Pong(parameters[0]);

			if (this.DisplayMessageInvoker != null)
				this.DisplayMessageInvoker("Ping received and answered.");
		}

		private void HandleNickCommand(string prefix, string[] parameters)
		{
			if (prefix == null || !HasParameters(parameters, 1))
				return;

			// A prefix ":old!user@host" splits on '!' into ":old", and Substring(1) drops the
			// colon to give "old". The regex ensures that a non-null prefix starts with a colon. A
			// prefix without '!' yields the whole name.
			string oldNickName = prefix.Split('!')[0].Substring(1);
			// The new nickname may arrive as a trailing ":newnick", so the colon is trimmed.
			string newNickName = parameters[0].TrimStart(':');


			if (this.UserChangedNickNameInvoker != null)
				this.UserChangedNickNameInvoker(oldNickName, newNickName);
		}

		private void HandleJoinCommand(string prefix, string[] parameters)
		{
			if (prefix == null || !HasParameters(parameters, 1))
				return;
			string nickname = prefix.Split('!')[0].Substring(1);
			// Drops a leading colon from the channel parameter, so the event gets the channel
			// with its "#", as PART does.
			string channelId = parameters[0].TrimStart(':');

			if (this.UserJoinedChannelInvoker != null)
				this.UserJoinedChannelInvoker(channelId, nickname);
		}

		private void HandlePartCommand(string prefix, string[] parameters)
		{
			if (prefix == null || !HasParameters(parameters, 1))
				return;
			string nickname = prefix.Split('!')[0].Substring(1);
			// For "PART #c :reason", only "#c" is used and the reason is ignored.
			string channelId = parameters[0];

			if (this.UserPartedChannelInvoker != null)
				this.UserPartedChannelInvoker(channelId, nickname);
		}
		#endregion Command Handling Functions

		#region Response Handling Functions
		private void HandleWelcomeReply(string prefix, string[] parameters)
		{
			// WelcomeReceived is raised first. The welcome text is then shown the same way as
			// other server messages.
			this.WelcomeReceivedInvoker();
			HandleServerMessage(prefix, parameters);
		}

		/// <summary>
		/// The method is empty, but it is registered so that 321 lines are consumed without the
		/// missing-handler warning.
		/// </summary>
		private void HandleListStartReply(string prefix, string[] parameters)
		{
		}

		/// <summary>
		/// Parameter 0 is the recipient and parameter 1 is the text, with its colon if it was
		/// trailing. Any later parameters are not shown, and a newline is appended.
		/// </summary>
		private void HandleServerMessage(string prefix, string[] parameters)
		{
			if (!HasParameters(parameters, 2))
				return;

			string message = parameters[1];

			message += "\n";

			if (this.DisplayMessageInvoker != null)
				this.DisplayMessageInvoker(message);
		}

		private void HandleErrorUnknownCommand(string prefix, string[] parameters)
		{
			// The expected layout is "<recipient> <command> :<remark>". Only the command and the
			// remark are forwarded.
			if (!HasParameters(parameters, 3))
				return;
			string recipient = parameters[0];
			string command = parameters[1];
			string remark = parameters[2];

			if (this.UnknownCommandErrorInvoker != null)
				this.UnknownCommandErrorInvoker(command, remark);
		}

		private void HandleErrorNotEnoughParameters(string prefix, string[] parameters)
		{
			if (!HasParameters(parameters, 3))
				return;
			string recipient = parameters[0];
			string command = parameters[1];
			string remark = parameters[2];

			if (this.NotEnoughParametersErrorInvoker != null)
				this.NotEnoughParametersErrorInvoker(command, remark);
		}

		private void HandleErrorNoSuchNick(string prefix, string[] parameters)
		{
			if (!HasParameters(parameters, 2))
				return;
			// A 401 for a target that starts with "#" raises nothing, so only nickname targets
			// reach NoSuchNickError.
			if (parameters[1].StartsWith("#") == false)
				if (this.NoSuchNickErrorInvoker != null)
					this.NoSuchNickErrorInvoker(parameters[1]);
		}

		private void HandleParameterList(string prefix, string[] parameters)
		{
			string message = "";

			// Starts at 1 to skip the recipient, and each token is followed by a space. Example:
			// "me", "irc.example", "2.0" gives "irc.example 2.0 \n".
			for (int i = 1; i < parameters.Length; i++)
			{
				message = message + parameters[i] + " ";
			}

			message += "\n";

			if (this.DisplayMessageInvoker != null)
				this.DisplayMessageInvoker(message);
		}

		private void HandleListReply(string prefix, string[] parameters)
		{
			// Reads "<recipient> <channel> <flag> <topic>". visible is true only when the flag is
			// exactly "1". The topic keeps its leading colon when it was trailing.
			if (!HasParameters(parameters, 4))
				return;
			IrcChannel recievedChannel = new IrcChannel(this);

			recievedChannel.name = parameters[1];
			recievedChannel.visible = parameters[2] == "1";
			recievedChannel.topic = parameters[3];

			if (debugLogging == true)
				Debug.Log("Received channel with name " + recievedChannel.name + " and topic " + recievedChannel.topic +
										  ". " + (recievedChannel.visible ? "Channel is visible." : "Channel is not visible."));


			if (this.ChannelReceivedInvoker != null)
				this.ChannelReceivedInvoker(recievedChannel);
		}

		/// <summary>
		/// Raised for any 323 line, whatever its parameters.
		/// </summary>
		private void HandleListEndReply(string prefix, string[] parameters)
		{

			if (this.EndOfChannelListInvoker != null)
				this.EndOfChannelListInvoker();
		}

		private void HandleNameReply(string prefix, string[] parameters)
		{
			// The expected layout is "<recipient> <symbol> <channel> :<names>". Example: ":@op p1
			// p2" gives ["@op", "p1", "p2"]. UserReceived gets "p2", and UsersReceived gets "op",
			// "p1" and "p2".
			if (!HasParameters(parameters, 4))
				return;
			IrcUser recievedUser = new IrcUser();
			string channelName = parameters[2];
			// Splits the names trailing parameter on whitespace and colons and drops empty entries.
			// The last name goes out on its own through UserReceived. "@" marks are removed.
			string[] userNames = Regex.Split(parameters[3], @"[\s:]").Where(n => n.Length > 0).ToArray();

			// With no names, UserReceived gets a user with an empty name and UsersReceived gets an
			// empty array.
			string myUserName = userNames.Length > 0 ? userNames[userNames.Length - 1] : "";
			recievedUser.name = myUserName.Replace("@", "");

			IrcUser[] recievedUsers = new IrcUser[userNames.Length];

			// Replace removes every "@" in a name. Other mode marks such as "+" stay in the name.
			for (int i = 0; i < userNames.Length; i++)
				recievedUsers[i] = new IrcUser() { name = userNames[i].Replace("@", "") };

			if (this.UserReceivedInvoker != null)
				this.UserReceivedInvoker(channelName, recievedUser);

			if (this.UsersReceivedInvoker != null)
				this.UsersReceivedInvoker(channelName, recievedUsers);

		}

		private void HandleHighestConnectionCountReply(string prefix, string[] parameters)
		{
			if (!HasParameters(parameters, 2))
				return;

			string recipient = parameters[0];
			string message = parameters[1];
			// For example, "Highest connection count: 5 (12 connections received)" splits into
			// tokens where index 3 is "5" and the third from the end is "12"; a "(4 clients)" part
			// before it leaves it third from the end. Any other layout is ignored.
			string[] tokens = Regex.Split(message, @"\s+\(*"); //splits by whitespace and any following (
			int connectionCount;
			int connectionsReceived;
			// The shortest layout the code expects has seven tokens, so shorter text returns
			// before indexing. A token that fails to parse also drops the reply without an event.
			if (tokens.Length < 7 || !Int32.TryParse(tokens[3], out connectionCount) || !Int32.TryParse(tokens[tokens.Length - 3], out connectionsReceived))
				return;

			if (HighestConnectionCountInvoker != null)
				HighestConnectionCountInvoker(connectionCount, connectionsReceived);
		}

		private void HandleNameListEndReply(string prefix, string[] parameters)
		{
			// Forwards the channel name from "<recipient> <channel> :End...".
			if (!HasParameters(parameters, 2))
				return;
			if (this.EndOfUserListInvoker != null)
				this.EndOfUserListInvoker(parameters[1]);
		}

		private void HandlePrivateMessageCommand(string prefix, string[] parameters)
		{
			if (!HasParameters(parameters, 2))
				return;
			// Messages without a prefix report an empty sender.
			string sendingNick = prefix != null ? prefix.Split('!')[0].Substring(1) : "";
			string toTarget = parameters[0];
			// Drops the colon that the parameter regex keeps on the trailing text.
			string message = parameters[1].Substring(1);

			// A "#" target goes to the channel event only when it has subscribers. Otherwise the
			// line falls through and UserReceivedNewMessage is raised with the channel as target.
			if (toTarget[0] == '#' && this.ChannelReceivedNewMessageInvoker != null)
			{
				// channel message
				this.ChannelReceivedNewMessageInvoker(toTarget, sendingNick, message);
			}
			else
			{
				// user Message
				if (this.UserReceivedNewMessageInvoker != null)
					this.UserReceivedNewMessageInvoker(toTarget, sendingNick, message);
			}
		}

		private void HandleUniqueIdReply(string prefix, string[] parameters)
		{
			// The expected layout is "<recipient> <id> :<remark>". Only the id is forwarded.
			if (!HasParameters(parameters, 3))
				return;
			string recipient = parameters[0];
			string id = parameters[1];
			string remark = parameters[2];

			if (this.UniqueIdReceivedInvoker != null)
				this.UniqueIdReceivedInvoker(id);
		}

		private void HandleCurrentLocalUsersReply(string prefix, string[] parameters)
		{
			if (!HasParameters(parameters, 2))
				return;

			string recipient = parameters[0];
			string message = parameters[1];

			string[] tokens = Regex.Split(message, @"\s+"); //splits by whitespace
			//result: "Current", "local", "users:", "<count>", "Max:", "<max>"
			int localUsersCount; //local users
			int maximumUsersCount; //max amount of concurrent users
			// Fewer than six tokens, or a non-integer at index 3 or 5, drops the reply without an
			// event.
			if (tokens.Length < 6 || !Int32.TryParse(tokens[3], out localUsersCount) || !Int32.TryParse(tokens[5], out maximumUsersCount))
				return;

			if (this.CurrentLocalUserCountInvoker != null)
				this.CurrentLocalUserCountInvoker(localUsersCount, maximumUsersCount);
		}

		private void HandleCurrentGlobalUsersReply(string prefix, string[] parameters)
		{
			if (!HasParameters(parameters, 2))
				return;

			string recipient = parameters[0];
			string message = parameters[1];

			string[] tokens = Regex.Split(message, @"\s+"); //splits by whitespace
			//result: "Current", "global", "users:", "<count>", "Max:", "<max>"
			int globalUserCount; //global users
			int maximumUserCount; //max amount of concurrent users
			// Uses the same six-token layout as the local count, with "global" as the second word.
			if (tokens.Length < 6 || !Int32.TryParse(tokens[3], out globalUserCount) || !Int32.TryParse(tokens[5], out maximumUserCount))
				return;

			if (this.CurrentGlobalUserCountInvoker != null)
				this.CurrentGlobalUserCountInvoker(globalUserCount, maximumUserCount);
		}

		private void HandleQuitCommand(string prefix, string[] parameters)
		{
			string who = prefix != null ? prefix.Split('!')[0].Substring(1) : "";
			// The reason keeps its colon when it was trailing. Example: ":p1!u@h QUIT :bye" shows
			// "p1 has quit. (:bye)".
			string message = parameters.Length > 0 ? parameters[0] : "";

			if (this.DisplayMessageInvoker != null)
				this.DisplayMessageInvoker(who + " has quit. (" + message + ")");
		}

		private void HandleNoticeCommand(string prefix, string[] parameters)
		{
			if (!HasParameters(parameters, 2))
				return;
			string who = prefix != null ? prefix.Split('!')[0].Substring(1) : "";

			string recipient = parameters[0];
			// The text keeps its leading colon. A notice without a prefix gets an empty sender.
			string message = parameters[1];

			if (this.NotificationReceivedInvoker != null)
				this.NotificationReceivedInvoker(who, recipient, message);
		}

        private void HandleErrorPasswordIncorrect(string prefix, string[] parameters)
        {
            // Any 464 raises the event, whatever its parameters.
            if (this.PasswordIncorrectErrorInvoker != null)
            {
                PasswordIncorrectErrorInvoker();
            }
        }

		private void HandleErrorCommand(string prefix, string[] parameters)
		{
			// The connection is closed before GeneralError is raised, so subscribers run after
			// Close has been called.
			string error = parameters.Length > 0 ? parameters[0] : "";

			Debug.LogError("Error: " + error);

			if (this.serverConnection != null)
				this.serverConnection.Close();

			if (this.GeneralErrorInvoker != null)
				this.GeneralErrorInvoker(error);
		}
		#endregion Response Handling Functions
	}
}
