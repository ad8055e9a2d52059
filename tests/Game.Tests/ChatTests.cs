/*
 * Runs chat clients against a live IRC server whose host:port comes from the GAME_CHAT variable.
 * One test signs two app instances in and joins both to a shared channel. It checks that a message
 * from one arrives at the other with the sender's nick, stays out of an unrelated channel, and
 * still arrives after a logout and a fresh login. The other test drives the raw protocol by hand,
 * registering once the socket connects, and checks that messaging a nick nobody holds raises the
 * no-such-nick event. Both tests wait on flags set from event callbacks through WaitFor.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GalsaNia.BW.Game.Core.Chat;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    /// <summary>
    /// Against the chat server that .ci/run starts: ngircd -n -f stubs/ngircd.conf (127.0.0.1:16667).
    /// </summary>
    [Collection("online")]
    public class ChatTests : IClassFixture<GameServerFixture>
    {
        /// <summary>
        /// The class fixture shared by every test in this class; it makes the app instances the
        /// first test signs in.
        /// </summary>
        private readonly GameServerFixture _server;

        public ChatTests(GameServerFixture server)
        {
            _server = server;
            // The default address is used only when the variable is unset, so an address given by
            // the environment wins; the second test reads it back and splits it on ':'.
            if (Environment.GetEnvironmentVariable("GAME_CHAT") == null)
                Environment.SetEnvironmentVariable("GAME_CHAT", "127.0.0.1:16667");
        }

        /// <summary>
        /// Polls the condition every 10 ms on the test thread and fails the test once 15 seconds
        /// have passed, so a message that never arrives ends in a timeout and not a hang.
        /// </summary>
        private static void WaitFor(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), "timed out");
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void ChannelMessageArrivesWithTheSendersNick()
        {
            // Two separate app instances from the fixture, each signed in under its own account,
            // act as the two chat clients.
            var alice = _server.NewApp("127.0.0.1");
            var bob = _server.NewApp("localhost");
            GameServerFixture.SignIn(alice, "alice.chat@example.test");
            GameServerFixture.SignIn(bob, "bob.chat@example.test");
            var aliceChat = alice.Chat;
            var bobChat = bob.Chat;
            aliceChat.Login();
            bobChat.Login();
            // Login only starts the connection and the state turns loggedIn later, so both clients
            // are awaited before any channel is joined.
            WaitFor(() => aliceChat.State == ChatConnection.ChatState.loggedIn && bobChat.State == ChatConnection.ChatState.loggedIn);

            IrcChannel aliceLobby = aliceChat.JoinChannel("#lobby");
            IrcChannel bobLobby = bobChat.JoinChannel("#lobby");
            IrcChannel bobOther = bobChat.JoinChannel("#other");
            var received = new ConcurrentQueue<ChatMessage>();
            // Each change of the channel's messages queues its newest message. The handler is
            // attached before anything is sent so no message is missed; the queue is concurrent
            // because the event is raised off the test thread.
            bobLobby.MessagesChanged += channel => received.Enqueue(channel.Messages.Last());
            // Waiting until the first client counts both members means the second client has
            // joined before the message goes out, so it is sure to receive it.
            WaitFor(() => aliceLobby.NumberOfUsers == 2);
            aliceChat.SendMessage("#lobby", "hello lobby");
            WaitFor(() => received.Any(m => m.Message == "hello lobby"));

            ChatMessage message = received.First(m => m.Message == "hello lobby");
            Assert.Equal("alice_chat", message.Sender);
            Assert.Equal("#lobby", message.Target);
            // The second client's other channel must stay empty, because a channel message goes
            // only to the channel it names.
            Assert.Empty(bobOther.Messages);
            aliceChat.Logout();
            // Logout leaves the connection in the disconnected state by the time it returns.
            Assert.Equal(ChatConnection.ChatState.disconnected, aliceChat.State);

            // Logged in again, alice joins the lobby anew and hears it.
            aliceChat.Login();
            WaitFor(() => aliceChat.State == ChatConnection.ChatState.loggedIn);
            // The channel object from the ended session is replaced: the channel is joined again
            // and the new object is the one watched.
            aliceLobby = aliceChat.JoinChannel("#lobby");
            WaitFor(() => aliceLobby.NumberOfUsers == 2);
            bobChat.SendMessage("#lobby", "welcome back");
            WaitFor(() => aliceLobby.Messages.Any(m => m.Message == "welcome back"));
            aliceChat.Logout();
            bobChat.Logout();
        }

        [Fact]
        public void PrivateMessageToMissingNickGivesNoSuchNick()
        {
            // The value must be host:port; int.Parse below throws if the part after the colon is
            // not a number.
            string[] address = Environment.GetEnvironmentVariable("GAME_CHAT").Split(':');
            var connection = new GalsaNiaServerConnection();
            var protocol = new GalsaNiaIrcProtocol(connection);
            bool welcomed = false;
            string missing = null;
            protocol.WelcomeReceived += () => welcomed = true;
            protocol.NoSuchNickError += nick => missing = nick;
            // Registration is sent from the Connected event, so it goes out only once the socket
            // is open; WelcomeReceived then marks that the server accepted the client.
            connection.Connected += () =>
            {
                protocol.Pass("CHAT_PASSWORD_PLACEHOLDER");
                protocol.Nick("lonely");
                protocol.User("player_1", "localhost", "server", "lonely");
            };
            connection.Connect(address[0], int.Parse(address[1]));
            WaitFor(() => welcomed);

            protocol.SendPrivateMessage("nobody_here", "hi");
            WaitFor(() => missing != null);

            // The error carries the nick the private message was addressed to.
            Assert.Equal("nobody_here", missing);
            connection.Close();
        }
    }
}
