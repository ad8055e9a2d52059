// The host's community menus once signed in: the watchlist and the messages between users.
using System;
using System.Linq;

public static partial class Program
{
    // "--watch name": puts the user on the watchlist, shows it and the user's profile, takes them off again.
    private static void Watchlist(string friend)
    {
        var service = _app.Web.PlayerService;
        int me = _app.Multiplayer.CurrentUser.userId;
        Console.WriteLine("Watch " + friend + ": " + Call(service.addUserToWatchlist, () => service.AddUserToWatchlist(me, friend)).result);
        Console.WriteLine("Watchlist: " + string.Join(", ", Call(service.getWatchlist, () => service.GetWatchlist(me)).watchlist.Select(each => each.friend_name)));
        var profile = Call(service.getProfileByName, () => service.GetProfileByName(friend));
        if (profile != null)
            Console.WriteLine("Profile of " + friend + " on the watchlist: " + profile.on_watchlist);
        Call(service.removeUserFromWatchlist, () => service.RemoveUserFromWatchlist(me, friend));
        Console.WriteLine("Watchlist after removing: " + Call(service.getWatchlist, () => service.GetWatchlist(me)).watchlist.Length + " entries");
    }

    // "--message-to name [--text text]": sends the user a message.
    private static void SendMessage(string receiver)
    {
        var service = _app.Web.PlayerService;
        var sent = Call(service.sendMessage, () => service.SendMessage(_app.Multiplayer.CurrentUser.userId, receiver, Arg("text", "hello"), 0));
        Console.WriteLine("Message to " + receiver + " sent: " + (sent != null && sent.result));
    }

    // "--messages": the inbox; each message is read, discarded, and at last deleted.
    private static void Messages()
    {
        var service = _app.Web.PlayerService;
        int me = _app.Multiplayer.CurrentUser.userId;
        var inbox = Call(service.getMessages, () => service.GetMessages(me)).messages;
        Console.WriteLine("Messages: " + inbox.Length);
        foreach (var bundle in inbox)
        {
            var read = Call(service.getMessage, () => service.GetMessage(me, bundle.info.msg_id)).message;
            Console.WriteLine("Message " + read.message.id + " from " + read.message.sender + ": " + read.message.message + " (read " + read.info.read + ")");
            Console.WriteLine("Discarded: " + Call(service.discardMessage, () => service.DiscardMessage(me, bundle.info.msg_id)).result);
        }
        Console.WriteLine("Messages after discarding: " + Call(service.getMessages, () => service.GetMessages(me)).messages.Length);
        foreach (var bundle in inbox)
            Console.WriteLine("Deleted message " + bundle.info.msg_id + ": " + Call(service.deleteMessage, () => service.DeleteMessage(me, bundle.info.msg_id)).result);
    }
}
