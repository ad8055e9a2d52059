/*
 * Starts the game server as a child process on a free loopback port, once per test class, and
 * builds clients that reach it through the GAME_SERVER environment variable: either whole
 * GameApplication instances or bare RemoteServices. Each call in a test is sent and then driven by
 * Pump, which runs every client's Update until a condition holds or 15 seconds pass. Await wraps
 * that pattern for one AsyncCall and hands back its result. The tests run sign-in, games, maps,
 * leagues, messages and achievements against the live server. One game test also routes a client
 * through an in-process HTTP relay that fails chosen requests.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Achievements;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Multiplayer;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Profiles;
using GalsaNia.BW.Game.Core.WebServices;
using GalsaNia.BW.Game.Unity.Resources;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;
using Xunit;

namespace GalsaNia.BW.Game.Tests
{
    /// <summary>
    /// Runs stubs/GameServer on a free loopback port for the tests of one class, and stops it.
    /// </summary>
    public class GameServerFixture : IDisposable
    {
        /// <summary>
        /// The server process; it is started in the constructor and must be killed by Dispose, or
        /// it outlives the test run.
        /// </summary>
        private readonly Process _server;

        public int Port { get; private set; }

        /// <summary>
        /// Binding to port 0 makes the OS pick an unused port; the number is read from the bound
        /// endpoint, and the listener is stopped so the server or the relay can take that port.
        /// </summary>
        public static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>
        /// Blocks until the server's first output line arrives, so no test sends a request before
        /// the server listens; a first line without "listening" fails the fixture.
        /// </summary>
        public GameServerFixture()
        {
            Port = FreePort();
            // Standard output must be redirected to read the readiness line, and redirection
            // requires UseShellExecute to be false.
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            // The server assembly is expected beside the test assembly in the output folder.
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "GameServer.dll"));
            start.ArgumentList.Add("--port");
            start.ArgumentList.Add(Port.ToString());
            // The same version string is set as GameApplication.Version in NewApp and passed to
            // the bare login calls, so client and server agree.
            start.ArgumentList.Add("--version");
            start.ArgumentList.Add("test-1");
            _server = Process.Start(start);
            Assert.Contains("listening", _server.StandardOutput.ReadLine());
        }

        /// <summary>
        /// The application, made and initialized as Starter does, on this server. One client per host name: the
        /// client keeps one cookie set for the whole process, so a second user in the same
        /// process talks to the server under another host name.
        /// </summary>
        public GameApplication NewApp(string host = "127.0.0.1", int port = 0)
        {
            // The environment variable is process-wide, so setting it and building the client
            // share one lock; otherwise a NewApp or NewWeb on another thread could change the
            // address between the two steps.
            lock (typeof(GameApplication))
            {
                Environment.SetEnvironmentVariable("GAME_SERVER", "http://" + host + ":" + (port == 0 ? Port : port));
                GameApplication.Version = "test-1";
                var app = GameApplication.Initialize(new GameApplication(routine => null));
                // The state handler is a GameStateHandler component on a fresh GameObject, and
                // SetApplication links it back to this app.
                app.StateHandler = new UnityEngine.GameObject("Starter").AddComponent<GameStateHandler>();
                ((GameStateHandler)app.StateHandler).SetApplication(app);
                // Each app gets its own new temp folder for profiles, so saved profiles and tokens
                // of different apps never meet unless a test copies the path.
                app.Profiles.ProfilesPath = Path.Combine(Path.GetTempPath(), "online-tests-" + Guid.NewGuid());
                app.Profiles.CurrentProfile = new PlayerProfile();
                return app;
            }
        }

        /// <summary>
        /// A service client with no game around it, for the other side of multiplayer tests or for
        /// raw calls; it is built under the same lock and address rule as NewApp.
        /// </summary>
        public RemoteServices NewWeb(string host)
        {
            lock (typeof(GameApplication))
            {
                Environment.SetEnvironmentVariable("GAME_SERVER", "http://" + host + ":" + Port);
                return new RemoteServices(routine => { });
            }
        }

        /// <summary>
        /// Pumps the service client of each given app.
        /// </summary>
        public static void Pump(Func<bool> done, params GameApplication[] apps)
        {
            Pump(done, apps.Select(app => app.Web).ToArray());
        }

        /// <summary>
        /// Checks the condition before each round; each round fails the test after 15 seconds
        /// instead of hanging, updates every client, then sleeps 10 ms. Completion handlers such as
        /// those of Await set their flags while this loop runs.
        /// </summary>
        public static void Pump(Func<bool> done, params RemoteServices[] webs)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(15), "timed out");
                foreach (var web in webs)
                    web.Update();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Signs in with the plain login call, which leaves the local profile alone.
        /// </summary>
        public static void SignIn(GameApplication app, string email)
        {
            // Every account in these tests uses the same password, and the call returns once the
            // multiplayer layer reports a current user.
            app.Web.PlayerService.Login(email, "secret", GameApplication.Version);
            Pump(() => app.Multiplayer.CurrentUser != null, app);
        }

        public void Dispose()
        {
            // Waiting for exit after the kill makes sure the process is gone before the next
            // fixture starts its own.
            _server.Kill();
            _server.WaitForExit();
        }
    }

    /// <summary>
    /// The shared "online" collection keeps xUnit from running these tests in parallel with other
    /// tests of the same collection.
    /// </summary>
    [Collection("online")]
    public class OnlineTests : IClassFixture<GameServerFixture>
    {
        private readonly GameServerFixture _server;

        public OnlineTests(GameServerFixture server)
        {
            _server = server;
        }

        /// <summary>
        /// Overload for a whole app: waits on its service client.
        /// </summary>
        private static T Await<T>(GalsaNia.BW.Game.Core.Network.AsyncCall<T> call, Action send, GameApplication app)
        {
            return Await(call, send, app.Web);
        }

        /// <summary>
        /// Subscribes before sending, so a reply that completes during the first Pump round still
        /// sets the flag, then removes the handler so a later Await on the same call is not also
        /// completed by it. The result is whatever the last completion passed in; default if none.
        /// </summary>
        private static T Await<T>(GalsaNia.BW.Game.Core.Network.AsyncCall<T> call, Action send, RemoteServices web)
        {
            T result = default(T);
            bool done = false;
            GalsaNia.BW.Game.Core.Network.AsyncCall<T>.AsyncCallComplete handler = r => { result = r; done = true; };
            call.onComplete += handler;
            send();
            GameServerFixture.Pump(() => done, web);
            call.onComplete -= handler;
            return result;
        }

        [Fact]
        public void SignInByPortalTokenThenProfileAndTheSavedTokenSignsInAtTheNextStart()
        {
            // The first app signs in through Multiplayer.Login and waits for the online profile;
            // the second app then reads the profile the first one saved in the shared folder.
            var app = _server.NewApp();
            app.Multiplayer.Login("carol@example.test", "pw");
            GameServerFixture.Pump(() => app.Multiplayer.CurrentOnlineProfile != null, app);
            var next = _server.NewApp();
            next.Profiles.ProfilesPath = app.Profiles.ProfilesPath;
            next.Profiles.LoadProfile();

            // AutoLogin on the second app must sign in the same user as the first, which the
            // userId assertions check.
            next.Multiplayer.AutoLogin();
            GameServerFixture.Pump(() => next.Multiplayer.CurrentUser != null, next);

            Assert.Equal("carol", app.Multiplayer.CurrentUser.name);
            Assert.Equal(app.Multiplayer.CurrentUser.userId, app.Multiplayer.CurrentOnlineProfile.user.userId);
            Assert.Equal(app.Multiplayer.CurrentUser.userId, next.Multiplayer.CurrentUser.userId);
        }

        [Fact]
        public void RefusedSignInRaisesLoginFailed()
        {
            // A first sign-in with one password comes before the refused attempt with a different
            // one, which must raise LoginFailed with error code 100 and leave no current user.
            var first = _server.NewWeb("127.0.0.1");
            Await(first.PlayerService.login, () => first.PlayerService.Login("ivan@example.test", "right", "test-1"), first);
            var app = _server.NewApp();
            app.Profiles.CurrentProfile = new PlayerProfile();
            int code = 0;
            app.Multiplayer.LoginFailed += (s, e) => code = e.ErrorCode;

            app.Multiplayer.Login("ivan@example.test", "wrong");
            // The code stays 0 until LoginFailed fires, so this waits for the event.
            GameServerFixture.Pump(() => code != 0, app);

            Assert.Equal(100, code);
            Assert.Null(app.Multiplayer.CurrentUser);
        }

        [Fact]
        public void ServerErrorReachesTheClientsErrorHandler()
        {
            var app = _server.NewApp();
            GameServerFixture.SignIn(app, "dave@example.test");
            var logged = new List<string>();
            // Collects only error-level log messages; the list is locked because the handler and
            // the Pump condition both read or write it.
            LogEventHandler log = (s, e) => { if (e.level == LogLevel.Error) lock (logged) logged.Add(e.message); };
            Logger.LoggingMessage += log;
            try
            {
                // Entering a game id the server does not know must surface the server's error text
                // in the client's log and leave no online game running.
                app.Multiplayer.EnterGame(987654);
                GameServerFixture.Pump(() => { lock (logged) return logged.Any(m => m.Contains("no game 987654")); }, app);
            }
            finally
            {
                // Removed in finally, so a timed-out Pump does not leave a handler on the static
                // Logger for later tests.
                Logger.LoggingMessage -= log;
            }
            Assert.False(app.Multiplayer.IsOnlineGameRunning);
        }

        [Fact]
        public void OnlineGameCarriesOrdersFromOnePlayerToTheOther()
        {
            // Two bare clients under two host names, so each keeps its own session cookie.
            var alice = _server.NewWeb("127.0.0.1");
            var bob = _server.NewWeb("localhost");
            Await(alice.PlayerService.login, () => alice.PlayerService.Login("alice.game@example.test", "pw", "test-1"), alice);
            Await(bob.PlayerService.login, () => bob.PlayerService.Login("bob.game@example.test", "pw", "test-1"), bob);
            var players = new[]
            {
                new OnlineGamePlayer { team = 1, color = "#ff0000" },
                new OnlineGamePlayer { team = 2, color = "#0000ff" }
            };
            // An empty serialized map, packed to Base64, is enough for the server to create a
            // game.
            string mapData = ResourceManager.PackBase64(ResourceManager.CreateSerializer("battleworldsmap"));

            int gameId = Await(alice.GameService.createOpenGame, () => alice.GameService.CreateOpenGame("duel", Guid.NewGuid(), mapData, players, 24, false), alice).id;
            Await(bob.GameService.joinGame, () => bob.GameService.JoinGame(gameId, 2), bob);
            var entered = Await(alice.GameService.enterGame, () => alice.GameService.EnterGame(gameId), alice);
            Await(bob.GameService.enterGame, () => bob.GameService.EnterGame(gameId), bob);
            var order = new OnlineGameOrder { orderId = 1, orderData = "<order type=\"move\" />" };
            // The order logged without closing the turn is visible to the other player through
            // GetOrders; the second LogOrders call, with true and no orders, closes the turn, and
            // GetTurns then returns it with its orders wrapped in one orders element.
            Await(alice.GameService.logOrders, () => alice.GameService.LogOrders(1, false, 0, new[] { order }), alice);
            var open = Await(bob.GameService.getOrders, () => bob.GameService.GetOrders(1), bob);
            Await(alice.GameService.logOrders, () => alice.GameService.LogOrders(1, true, 0, new OnlineGameOrder[0]), alice);
            var turns = Await(bob.GameService.getTurns, () => bob.GameService.GetTurns(0), bob);
            // Ending the game with the second player's id leaves it listed as ended for the first
            // player.
            Await(bob.GameService.endGame, () => bob.GameService.EndGame(gameId, entered.players[1].playerId), bob);
            var games = Await(alice.GameService.getGames, () => alice.GameService.GetGames(), alice);

            Assert.Equal("running", entered.game.state);
            Assert.Equal(mapData, entered.mapData);
            Assert.Equal(new[] { "alice_game", "bob_game" }, entered.players.Select(p => p.name));
            Assert.Equal(order.orderData, open.orders.Single().orderData);
            Assert.Equal("<orders><order type=\"move\" /></orders>", turns.turns.Single().turnData);
            Assert.True(turns.pollCooldown >= 3);
            Assert.Equal("ended", games.myGames.Single().state);

            // Through the game itself, behind a link that fails the first poll and the first request
            // closing a turn: the game polls again, sends the turn's orders again, and the other
            // player gets the closed turn.
            int linkPort = GameServerFixture.FreePort();
            // The relay sits on its own free port between the game client and the server.
            var link = new HttpListener();
            link.Prefixes.Add("http://127.0.0.1:" + linkPort + "/");
            link.Start();
            // Cookie handling is off in the forwarding client, so it keeps no session of its own;
            // the client's Cookie header is copied onto each forwarded request instead.
            var forward = new System.Net.Http.HttpClient(new System.Net.Http.HttpClientHandler { UseCookies = false });
            bool failed = false, pollFailed = false;
            // Relay loop on a pool thread: reads each request body, answers the first getTurns
            // request and the first request closing a turn with status 500, and forwards every
            // other request as a POST to the server with the same path, returning the first
            // Set-Cookie value and the response body.
            ThreadPool.QueueUserWorkItem(_ =>
            {
                while (link.IsListening)
                {
                    HttpListenerContext context;
                    // GetContext throws once the listener is stopped, which ends this thread.
                    try { context = link.GetContext(); } catch (HttpListenerException) { return; }
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    bool fail = false;
                    // The poll check comes first, so a body matching both would count only as the
                    // failed poll.
                    if (!pollFailed && body.Contains("\"getTurns\""))
                        fail = pollFailed = true;
                    else if (!failed && body.Contains("\"closeTurn\":true"))
                        fail = failed = true;
                    if (fail)
                    {
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                        continue;
                    }
                    var request = new System.Net.Http.HttpRequestMessage(System.Net.Http.HttpMethod.Post, "http://127.0.0.1:" + _server.Port + context.Request.RawUrl)
                        { Content = new System.Net.Http.StringContent(body) };
                    if (context.Request.Headers["Cookie"] != null)
                        request.Headers.Add("Cookie", context.Request.Headers["Cookie"]);
                    var response = forward.Send(request);
                    if (response.Headers.TryGetValues("Set-Cookie", out var cookies))
                        context.Response.AppendHeader("Set-Cookie", cookies.First());
                    context.Response.OutputStream.Write(response.Content.ReadAsByteArrayAsync().Result);
                    context.Response.Close();
                }
            });
            // This app talks to the server only through the relay.
            var app = _server.NewApp("127.0.0.1", linkPort);
            GameServerFixture.SignIn(app, "carl.game@example.test");
            mapData = ResourceManager.PackBase64(ResourceManager.CreateSerializer("<battleworldsmap><grounds>5|0</grounds></battleworldsmap>", "battleworldsmap"));
            gameId = Await(app.Web.GameService.createOpenGame, () => app.Web.GameService.CreateOpenGame("duel", Guid.NewGuid(), mapData, players, 24, false), app).id;
            Await(bob.GameService.joinGame, () => bob.GameService.JoinGame(gameId, 2), bob);
            bool polled = false;
            // Any completed getOrders call marks that the game has polled; the pump below runs the
            // app and its state handler every round until it does.
            app.Web.GameService.getOrders.onComplete += response => polled = true;
            app.Multiplayer.EnterGame(gameId);
            GameServerFixture.Pump(() => { app.Update(0.05f); ((GameStateHandler)app.StateHandler).Update(); return polled; }, app.Web);
            // Ending and beginning a turn through the game's own dispatcher makes the game log the
            // turn's orders and close it.
            foreach (var action in new[] { PlayerOrder.ActionType.EndTurn, PlayerOrder.ActionType.BeginTurn })
                app.Game.OrderDispatcher.Queue(new PlayerOrder(app.Game.Processor, action));
            Await(bob.GameService.enterGame, () => bob.GameService.EnterGame(gameId), bob);
            // Runs the app on every round and has the other player ask for turns on every 20th
            // round, starting at the first; the wait ends once that reply holds at least one turn.
            int closed = 0, frames = 0;
            bob.GameService.getTurns.onComplete += response => closed = response.turns.Count();
            GameServerFixture.Pump(() =>
            {
                app.Update(0.05f);
                if (frames++ % 20 == 0) bob.GameService.GetTurns(0);
                return closed > 0;
            }, bob);
            // Stopping the listener ends the relay thread; the assertion checks that both injected
            // failures were hit, so the closed turn arrived despite them.
            link.Stop();
            Assert.True(failed && pollFailed);
        }

        // Entering a game in which turns were played loads the player's own save; one on train
        // streets is refused, as its map is.
        [Fact]
        public void EnteringAPlayedGameLoadsTheSaveUnlessItHasTrains()
        {
            var app = _server.NewApp("127.0.0.1");
            var bob = _server.NewWeb("localhost");
            GameServerFixture.SignIn(app, "kate.game@example.test");
            Await(bob.PlayerService.login, () => bob.PlayerService.Login("leo.game@example.test", "pw", "test-1"), bob);
            var games = app.Web.GameService;
            var players = new[] { new OnlineGamePlayer { team = 1, color = "#ff0000" }, new OnlineGamePlayer { team = 2, color = "#0000ff" } };
            // Two passes with different grounds values; only the pass with "5|0" is expected to
            // load the uploaded save.
            foreach (string grounds in new[] { "5|256", "5|0" })
            {
                string map = ResourceManager.PackBase64(ResourceManager.CreateSerializer("<battleworldsmap><grounds>" + grounds + "</grounds></battleworldsmap>", "battleworldsmap"));
                string save = ResourceManager.PackBase64(ResourceManager.CreateSerializer("<battleworldsdata><savegame><map><grounds>" + grounds
                    + "</grounds></map></savegame></battleworldsdata>", "battleworldsdata"));
                // For each pass a game is created, joined by the second player, entered through
                // the raw service and given a save built on the same grounds as its map.
                int gameId = Await(games.createOpenGame, () => games.CreateOpenGame("resume", Guid.NewGuid(), map, players, 24, false), app).id;
                Await(bob.GameService.joinGame, () => bob.GameService.JoinGame(gameId, 2), bob);
                Await(games.enterGame, () => games.EnterGame(gameId), app);
                Await(games.updateCurrentSavegame, () => games.UpdateCurrentSavegame(save), app);

                app.Multiplayer.EnterGame(gameId);
                // Waits until the multiplayer layer has taken over this pass's game, so the
                // Loading flag below belongs to it.
                GameServerFixture.Pump(() => app.Multiplayer.CurrentOnlineGame != null && app.Multiplayer.CurrentOnlineGame.getGameId() == gameId, app);
                // Loading is true when the save was accepted and false when it was refused.
                Assert.Equal(grounds == "5|0", app.StateHandler.Loading);
            }
        }

        [Fact]
        public void MapUploadListRateDownloadDelete()
        {
            var app = _server.NewApp();
            GameServerFixture.SignIn(app, "erin@example.test");
            var maps = app.Web.MapService;
            var data = ResourceManager.CreateSerializer("battleworldsmap");
            data.CreateChildNode("grounds").Text = "1|1|1";
            var demo = new OnlineMapDescriptor { name = "Demo map", tags = new List<string> { "Demo" }, mapType = OnlineMapType.Multiplayer, uid = Guid.NewGuid().ToByteArray() };
            var trains = new OnlineMapDescriptor { name = "Train map", tags = new List<string> { "Demo", "Trains" }, mapType = OnlineMapType.Multiplayer, uid = Guid.NewGuid().ToByteArray() };
            var plain = new OnlineMapDescriptor { name = "Full map", tags = new List<string>(), mapType = OnlineMapType.Multiplayer, uid = Guid.NewGuid().ToByteArray() };
            // Three maps with the same data and different tags are uploaded.
            foreach (var map in new[] { demo, trains, plain })
                Await(maps.updateMap, () => maps.UpdateMap(map, data), app);
            var listed = new List<MapDescriptor>();
            app.MapRepository.OnMapsRefreshed += (s, e) => { if (e.Classification == MapClassification.Custom) listed.AddRange(e.Maps); };

            // Of the three uploads, only the one tagged Demo alone appears in the custom map list
            // that the repository raises.
            app.MapRepository.RefreshCustomMapRepository();
            GameServerFixture.Pump(() => listed.Count > 0, app);
            Assert.Equal(new[] { "Demo map" }, listed.Select(m => m.DisplayName));

            // The map id is looked up by name in the raw descriptor list, then the map is
            // downloaded, unpacked and checked for the grounds it was uploaded with.
            int id = Await(maps.getMapDescriptors, () => maps.GetMapDescriptors(), app).descriptors.Single(d => d.name == "Demo map").id;
            var downloaded = Await(maps.getMapData, () => maps.GetMapData(id), app);
            Assert.Equal("1|1|1", ResourceManager.UnpackBase64(downloaded.data, "battleworldsmap").GetChildNode("grounds", 0).Text);
            // A submitted rating of 4 must come back as the only rating of the map.
            Await(maps.submitMapRating, () => maps.SubmitMapRating(id, "nice", 4, 1), app);
            var ratings = Await(maps.getMapRatings, () => maps.GetMapRatings(id), app);
            Assert.Equal(4, ratings.ratings.Single().rating);
            // After deletion the descriptor list must no longer hold the id.
            Await(maps.deleteMap, () => maps.DeleteMap(id), app);
            Assert.DoesNotContain(Await(maps.getMapDescriptors, () => maps.GetMapDescriptors(), app).descriptors, d => d.id == id);
        }

        [Fact]
        public void LeagueCreateJoinDetailsLeaveThroughTheApplicationsLeagueManager()
        {
            var frank = _server.NewApp("127.0.0.1");
            var gina = _server.NewApp("localhost");
            GameServerFixture.SignIn(frank, "frank@example.test");
            GameServerFixture.SignIn(gina, "gina@example.test");
            var leagues = frank.Web.LeagueService;
            var hers = gina.Web.LeagueService;

            // The league is created with a password; joining with a wrong one returns false, with
            // the right one true, and both members then show in the details.
            int id = Await(leagues.createLeague, () => frank.LeagueManager.CreateLeague("Weekend", "flag", "pw"), frank).league_id;
            Assert.False(Await(hers.joinLeague, () => gina.LeagueManager.JoinLeague(gina.Multiplayer.CurrentUser.userId, id, "wrong"), gina).result);
            Assert.True(Await(hers.joinLeague, () => gina.LeagueManager.JoinLeague(gina.Multiplayer.CurrentUser.userId, id, "pw"), gina).result);
            var details = Await(leagues.getLeagueDetails, () => frank.LeagueManager.GetLeagueDetails(id), frank);
            Assert.Equal(new[] { "frank", "gina" }, details.member.Select(m => m.user.name));
            // After leaving, the second user has no leagues and the league's player count drops
            // back to 1.
            Await(hers.leaveLeague, () => gina.LeagueManager.LeaveLeague(gina.Multiplayer.CurrentUser.userId, id), gina);
            var mine = Await(hers.getMyLeagues, () => gina.LeagueManager.GetMyLeagues(gina.Multiplayer.CurrentUser.userId), gina);
            Assert.Empty(mine.myLeagues);
            Assert.Equal(1, Await(leagues.getLeagues, () => frank.LeagueManager.GetLeagues(), frank).leagues.Single(l => l.id == id).playerCount);
        }

        [Fact]
        public void WatchedUserGetsAMessageThatIsReadThenDiscarded()
        {
            var ivy = _server.NewApp("127.0.0.1");
            var jack = _server.NewApp("localhost");
            GameServerFixture.SignIn(ivy, "ivy@example.test");
            GameServerFixture.SignIn(jack, "jack@example.test");
            var hers = ivy.Web.PlayerService;
            var his = jack.Web.PlayerService;
            int me = ivy.Multiplayer.CurrentUser.userId, him = jack.Multiplayer.CurrentUser.userId;

            // The watchlist entry is added by user name and listed under that name.
            Assert.True(Await(hers.addUserToWatchlist, () => hers.AddUserToWatchlist(me, "jack"), ivy).result);
            Assert.Equal(new[] { "jack" }, Await(hers.getWatchlist, () => hers.GetWatchlist(me), ivy).watchlist.Select(e => e.friend_name));
            Await(hers.sendMessage, () => hers.SendMessage(me, "jack", "rematch?", 0), ivy);
            var inbox = Await(his.getMessages, () => his.GetMessages(him), jack).messages;
            // Fetching the single message must also mark it read, which the combined string checks
            // together with sender and text.
            var read = Await(his.getMessage, () => his.GetMessage(him, inbox.Single().info.msg_id), jack).message;
            Assert.Equal("ivy: rematch? read", read.message.sender + ": " + read.message.message + (read.info.read ? " read" : ""));
            // Discarding the read message leaves the inbox empty.
            Await(his.discardMessage, () => his.DiscardMessage(him, read.info.msg_id), jack);
            Assert.Empty(Await(his.getMessages, () => his.GetMessages(him), jack).messages);
        }

        [Fact]
        public void GameEventsUnlockAchievementsAndRaiseStatsOfTheSignedInUser()
        {
            var app = _server.NewApp();
            app.Multiplayer.LoginChanged += (s, e) => { };
            app.Multiplayer.Login("hank@example.test", "pw");
            GameServerFixture.Pump(() => app.Multiplayer.CurrentOnlineProfile != null, app);
            var games = app.Web.GameService;
            string mapData = ResourceManager.PackBase64(ResourceManager.CreateSerializer("battleworldsmap"));
            var players = new[] { new OnlineGamePlayer { team = 1 }, new OnlineGamePlayer { team = 2 } };

            // Waits on the stat call while sending a game creation, so creating a game must raise
            // a stat for the signed-in user.
            Await(app.Web.AchievementService.increaseStat, () => games.CreateOpenGame("hank's", Guid.NewGuid(), mapData, players, 24, false), app);
            // Completing the named cutscene through the campaign manager must set an achievement.
            Await(app.Web.AchievementService.setAchievement, () => app.CampaignManager.OnCutsceneCompleted(this, new CutsceneEventArgs { CutsceneName = "Cutscene04" }), app);
            // Loading the user's achievements and stats, then waiting for stat 36, checks that
            // both earlier calls reached the server.
            app.Achievements.init(app.Multiplayer.CurrentUser.userId);
            GameServerFixture.Pump(() => app.Achievements.userStats.ContainsKey(36), app);

            Assert.Equal(1, app.Achievements.userStats[36].value);
            Assert.Equal(new[] { 15 }, app.Achievements.userAchievements.Keys);
        }
    }
}
