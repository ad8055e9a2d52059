/*
 * Declares the callback signatures an IRC chat client raises: connection state, errors, channel
 * and user lists, messages, nick changes and server statistics. IrcMessageType tags a message by
 * its source.
 */
namespace GalsaNia.BW.Game.Core.Chat
{
    public enum IrcMessageType
    {
        User,
        Server,
        Channel,
        Error,
        Notification
    }

    /// <summary>
    /// Handler for a raw command, given the message prefix and its split parameters.
    /// </summary>
    public delegate void IrcCommandHandler(string prefix, string[] parameters);
    public delegate void NoSuchNickErrorHandler(string nick);
    public delegate void PasswordIncorrectErrorHandler();
    public delegate void NotEnoughParametersErrorHandler(string command, string message);
    public delegate void UnknownCommandErrorHandler(string command, string message);

    public delegate void ConnectedHandler();
    public delegate void DisconnectedHandler();
    public delegate void GeneralErrorHandler(string message);
    public delegate void MessageReceivedHandler(string message);
    public delegate void ConnectionFailedHandler();

    /// <summary>
    /// Signals that the user listing for a channel is complete.
    /// </summary>
    public delegate void EndOfUserListHandler(string channelName);
    public delegate void ChannelReceivedHandler(IrcChannel channel);
    public delegate void UserReceivedHandler(string channelName, IrcUser user);
    /// <summary>
    /// Batch form of UserReceivedHandler, carrying a whole list of users for one channel.
    /// </summary>
    public delegate void UsersReceivedHandler(string channelName, IrcUser[] users);
    public delegate void UniqueIdReceivedHandler(string uniqueId);
    public delegate void NotificationReceivedHandler(string userName, string target, string message);

    public delegate void UserReceivedNewMessageHandler(string channelName, string userName, string message);
    public delegate void ChannelReceivedNewMessageHandler(string channelName, string userName, string message);

    public delegate void UserChangedNickNameHandler(string oldName, string newName);
    public delegate void UserChannelEventHandler(string channelName, string nickName);

    /// <summary>
    /// Current and maximum user counts reported by the server.
    /// </summary>
    public delegate void CurrentUserCountHandler(int currentUserCount, int maxUserCount);
    public delegate void HighestConnectionCountHandler(int highestConcurrentConnections, int totalConnectionsReceived);
    public delegate void DisplayMessageHandler(string message);
    public delegate void WelcomeReceivedHandler();
    public delegate void EndOfChannelListHandler();
}
