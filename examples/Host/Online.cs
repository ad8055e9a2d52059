// The host's online menus: sign in, online games, online maps, leagues, achievements and the chat,
// against the game server (GAME_SERVER) and the chat server (GAME_CHAT).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Core.Chat;
using GalsaNia.BW.Game.Core.Maps;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;
using UnityEngine;

public static partial class Program
{
    // Runs frames (the web's replies arrive in them) until done, for at most the given seconds.
    private static bool Until(Func<bool> done, int seconds = 20)
    {
        // The limit is wall-clock time, not a frame count: with the default of 20 seconds, the
        // number of frames run depends on how long each frame takes.
        var clock = Stopwatch.StartNew();
        // The condition is checked before any frame runs, so one that already holds returns true
        // at once.
        while (!done())
        {
            // A timeout returns false, and callers that ignore the result carry on.
            if (clock.Elapsed.TotalSeconds > seconds)
                return false;
            Engine.RunFrame(1 / 60f);
            // Each pass steps one 1/60 s frame and then sleeps 2 ms, so real time passes for
            // replies between frames.
            Thread.Sleep(2);
        }
        return true;
    }

    // A menu's call and its reply: sends, then waits for the call's onComplete or onError.
    private static T Call<T>(AsyncCall<T> call, Action send)
    {
        // The result stays default(T), null for reply objects, when only onError fires or the wait
        // times out.
        T result = default(T);
        bool done = false;
        // Both handlers set done, so a refusal ends the wait as surely as a reply does.
        AsyncCall<T>.AsyncCallComplete complete = reply => { result = reply; done = true; };
        AsyncCall<T>.AsyncCallError error = e => { Console.WriteLine(call._method + " refused: " + e.code + " " + e.message); done = true; };
        // The handlers are attached before send() runs, so even a reply raised during send()
        // reaches them.
        call.onComplete += complete;
        call.onError += error;
        send();
        // The timeout result is ignored here; a call that never answers simply returns the
        // default.
        Until(() => done);
        // The handlers are detached because the same AsyncCall object is reused, for example
        // getWatchlist twice in Watchlist, and they would otherwise pile up.
        call.onComplete -= complete;
        call.onError -= error;
        return result;
    }

    // The sign-in menu: "--online email --password pw" signs in through the portal; "--online"
    // alone signs in with the token saved in the profile at the last start.
    private static void Online(string email)
    {
        var multiplayer = _app.Multiplayer;
        int failed = 0;
        // These lambdas are never detached, so each run of Online adds another pair.
        multiplayer.LoginChanged += (s, e) => Console.WriteLine("Login changed: " + (multiplayer.CurrentUser == null ? "signed out" : "signed in"));
        // A zero error code counts as no failure.
        multiplayer.LoginFailed += (s, e) => failed = e.ErrorCode;
        // An empty email means no "--online email" was given, so the saved token is used instead.
        if (email != "")
            multiplayer.Login(email, Arg("password", "secret"));
        else
        {
            Console.WriteLine("Signing in with the saved token of " + _app.Profiles.CurrentProfile.LastEmail);
            multiplayer.AutoLogin();
        }
        // The wait ends on a failure code or on the online profile arriving; the signed-in user
        // alone does not end it.
        bool answered = Until(() => failed != 0 || multiplayer.CurrentOnlineProfile != null);
        // answered tells a reported error apart from a timeout in the message below.
        if (failed != 0 || multiplayer.CurrentUser == null)
        {
            Console.WriteLine("Sign-in failed: " + (answered ? "error " + failed : "timed out") + ", saved token " + (_app.Profiles.CurrentProfile.LastLoginToken ?? "none"));
            return;
        }
        var profile = multiplayer.CurrentOnlineProfile;
        Console.WriteLine("Signed in as " + multiplayer.CurrentUser.name + " (user " + multiplayer.CurrentUser.userId + "), profile of user "
            + profile.user.userId + ", token saved: " + (_app.Profiles.CurrentProfile.LastLoginToken != null));
        // The sub-menus run only after a successful sign-in, in this fixed order, each only if its
        // argument was given; FindMap may yield null, which CreateOnlineGame returns on.
        if (_args.ContainsKey("create-game")) CreateOnlineGame(FindMap(_args["create-game"]));
        if (_args.ContainsKey("join-game")) JoinOnlineGame(int.Parse(_args["join-game"]));
        if (_args.ContainsKey("enter-game")) EnterOnlineGame(int.Parse(_args["enter-game"]));
        if (_args.ContainsKey("online-maps")) OnlineMaps();
        if (_args.ContainsKey("leagues")) Leagues();
        if (_args.ContainsKey("chat")) Chat(_args["chat"]);
        if (_args.ContainsKey("achievements")) Achievements();
        if (_args.ContainsKey("watch")) Watchlist(_args["watch"]);
        if (_args.ContainsKey("message-to")) SendMessage(_args["message-to"]);
        if (_args.ContainsKey("messages")) Messages();
    }

    // The new-game menu: an open game on the map, the creator on the first team; it starts once
    // the other player has joined.
    private static void CreateOnlineGame(MapDescriptor map)
    {
        if (map == null)
            return;
        // Teams come from the map's player list; the first player is red and every later one blue.
        var players = map.Players.Select((each, i) => new OnlineGamePlayer { team = each.Team, color = i == 0 ? "#ff0000" : "#0000ff" }).ToArray();
        var created = Call(_app.Web.GameService.createOpenGame, () => _app.Multiplayer.CreateOpenGame("host game", map.Uid, players, 24, false));
        Console.WriteLine("Created online game " + created.id + " on " + _app.I18n.Translate(map.DisplayName) + "; waiting for the second player");
        bool running = false;
        // running is recomputed on every OpenGamesChanged and becomes true only when this game
        // shows in RunningGames with state "running".
        EventHandler changed = (s, e) => running = _app.Multiplayer.RunningGames.Any(game => game.gameId == created.id && game.state == "running");
        _app.Multiplayer.OpenGamesChanged += changed;
        Until(() =>
        {
            // A refresh is requested on every 60th frame, so the game lists can change during the
            // wait of up to 120 seconds.
            if (Time.frameCount % 60 == 0) _app.Multiplayer.RefreshGames();
            return running;
        }, 120);
        _app.Multiplayer.OpenGamesChanged -= changed;
        // The game is entered even if the wait timed out; EnterOnlineGame reports its own failure.
        EnterOnlineGame(created.id);
    }

    private static void JoinOnlineGame(int gameId)
    {
        // Joins as team 2; a null reply, from a refusal or a timeout, ends the join.
        var joined = Call(_app.Web.GameService.joinGame, () => _app.Web.GameService.JoinGame(gameId, 2));
        if (joined == null)
            return;
        Console.WriteLine("Joined online game " + gameId + " on team 2");
        EnterOnlineGame(gameId);
    }

    // Entering starts the game; each of the local human's turns is played as on a local map and
    // its orders go to the server; the other player's turns arrive from it.
    private static void EnterOnlineGame(int gameId)
    {
        string error = null;
        // Any error-level log line while entering counts as failure, keeping the latest message.
        LogEventHandler log = (s, e) => { if (e.level == LogLevel.Error) error = e.message; };
        Logger.LoggingMessage += log;
        // The game is in step once its first poll (getTurns, then getOrders) has come back.
        bool polled = false;
        // The first getOrders reply marks the game as in step.
        AsyncCall<GetOrdersResponse>.AsyncCallComplete poll = reply => polled = true;
        _app.Web.GameService.getOrders.onComplete += poll;
        // After the game's own reply handler: a game it refused to start (trains) leaves the state handler in the menu.
        bool refused = false;
        AsyncCall<EnterGameResponse>.AsyncCallComplete reply = response => refused = _app.StateHandler.CurrentState == "Menu";
        _app.Web.GameService.enterGame.onComplete += reply;
        // The scene is built before EnterGame is sent.
        BuildScene();
        _app.Multiplayer.EnterGame(gameId);
        // The wait ends on the first of the three signals, or after 20 seconds.
        bool entered = Until(() => error != null || refused || polled);
        // All three handlers are detached before the outcome is judged, so later polls and logs no
        // longer touch these locals.
        _app.Web.GameService.getOrders.onComplete -= poll;
        _app.Web.GameService.enterGame.onComplete -= reply;
        Logger.LoggingMessage -= log;
        // entered is false only on timeout; an error or refusal is named in the message.
        if (!entered || error != null || refused)
        {
            Console.WriteLine("Entering online game " + gameId + " failed: " + (error ?? (refused ? "the game refused to start it" : "timed out")));
            return;
        }
        if (_args.ContainsKey("ingame-message"))
            Call(_app.Web.GameService.setIngameMessage, () => _app.Multiplayer.SetIngameMessage(true, _args["ingame-message"]));
        var online = _app.Multiplayer.CurrentOnlineGame;
        Console.WriteLine("Entered online game " + gameId + " as team " + _app.Multiplayer.CurrentPlayer.team + ": "
            + string.Join(", ", online.GetOnlineGamePlayers().Select(each => each.name + " team " + each.team)));
        var processor = _app.Game.Processor;
        int turns = int.Parse(Arg("turns", "2"));
        // Stops after the given number of turns, 2 by default, or as soon as the state leaves
        // "Game".
        for (int played = 0; played < turns && _app.StateHandler.CurrentState == "Game"; played++)
        {
            // The other player's turn arrives through the game's polling.
            if (!Until(() => _app.StateHandler.CurrentState != "Game" || processor.CurrentPlayer.PlayerType == GalsaNia.BW.Game.Core.Game.PlayerType.LocalHuman
                && _app.Game.OrderDispatcher.IsEmpty && !_app.Game.Units.AnyUnitsBusy, 120) || _app.StateHandler.CurrentState != "Game")
                break;
            Console.WriteLine("Online round " + processor.CurrentRound + ", turn " + processor.CurrentTurn + ": state hash " + _app.Game.GetStateHash());
            // A mission that ends during the turn has the game send the game's end, not the turn's close.
            int turn = processor.CurrentTurn;
            bool endSent = false;
            AsyncCall<EndGameResponse>.AsyncCallComplete sent = response => endSent = true;
            _app.Web.GameService.endGame.onComplete += sent;
            // ended tells whether the mission ended during this turn, which decides whether an
            // endGame reply must be awaited.
            bool ended = PlayTurns(1);
            // Waits until nothing is being sent and the dispatcher is empty and, if the mission
            // ended, the endGame reply has come.
            Until(() => !_app.Multiplayer.IsSending() && _app.Game.OrderDispatcher.IsEmpty && (!ended || endSent));
            _app.Web.GameService.endGame.onComplete -= sent;
            Console.WriteLine(ended ? "Turn " + turn + " ended the mission: sent the game's end" + (endSent ? "" : ", no reply")
                : "Sent turn " + turn + ": state hash " + _app.Game.GetStateHash());
        }
        if (_args.ContainsKey("abort"))
        {
            // Aborting goes through the endGame call, so Call waits on that call's reply.
            Call(_app.Web.GameService.endGame, () => _app.Multiplayer.AbortOnlineGame());
            Console.WriteLine("Aborted online game " + gameId + "; left the game: " + (_app.StateHandler.CurrentState != "Game"));
        }
        // Refreshes every 60th frame for up to 60 seconds until the server lists this game in a
        // state other than "running".
        Until(() =>
        {
            if (Time.frameCount % 60 == 0) _app.Multiplayer.RefreshGames();
            return _app.Multiplayer.RunningGames != null && _app.Multiplayer.RunningGames.Any(game => game.gameId == gameId && game.state != "running");
        }, 60);
        var final = _app.Multiplayer.RunningGames.First(game => game.gameId == gameId);
        Console.WriteLine("Online game " + gameId + " " + final.state + ": " + string.Join(", ", final.players.Select(each => each.name + " " + each.state
            + (string.IsNullOrEmpty(each.last_message) ? "" : " says \"" + each.last_message + "\""))));
    }

    // The online maps menu: the shipped Demo map goes up twice, once tagged Demo and once Trains;
    // the list shows what the unpaid version may play, which is then downloaded, rated, deleted.
    private static void OnlineMaps()
    {
        var service = _app.Web.MapService;
        var demo = FindMap("Demo");
        MapData data = null;
        // The map data arrives through a callback, so the wait runs frames until it is set.
        _app.MapRepository.GetMapDataByGuid(demo.Uid, loaded => data = loaded);
        Until(() => data != null);
        foreach (var tag in new[] { "Demo", "Trains" })
        {
            // Distinct keeps the tags single: the first pass gives ["Demo"], the second ["Demo",
            // "Trains"]; a new Guid each pass makes the two uploads separate maps.
            var descriptor = new OnlineMapDescriptor { name = "Online " + tag, tags = new List<string> { "Demo", tag }.Distinct().ToList(),
                mapType = OnlineMapType.Multiplayer, uid = Guid.NewGuid().ToByteArray(), players = new OnlineMapPlayerDescriptor[0] };
            Call(service.updateMap, () => service.UpdateMap(descriptor, data.Data));
            Console.WriteLine("Uploaded " + descriptor.name + " tagged " + string.Join(",", descriptor.tags));
        }
        var listed = new List<MapDescriptor>();
        // Only a refresh of the Custom classification is kept, and each one replaces the list
        // wholesale.
        EventHandler<MapRefreshEventArgs> collect = (s, e) => { if (e.Classification == MapClassification.Custom) listed = e.Maps.ToList(); };
        _app.MapRepository.OnMapsRefreshed += collect;
        // The repository's GetMaps sends the request, and Call waits on the service's
        // getMapDescriptors reply to it.
        Call(service.getMapDescriptors, () => _app.MapRepository.GetMaps(MapClassification.Custom));
        _app.MapRepository.OnMapsRefreshed -= collect;
        Console.WriteLine("Online maps listed: " + string.Join(", ", listed.Select(map => map.DisplayName)));
        // Only the listed maps named "Online ..." are downloaded and rated, the ones uploaded
        // above that the list shows.
        foreach (var map in listed.Where(map => map.DisplayName.StartsWith("Online ")))
        {
            MapData downloaded = null;
            _app.MapRepository.GetMapDataByGuid(map.Uid, loaded => downloaded = loaded);
            Until(() => downloaded != null);
            Console.WriteLine("Downloaded " + map.DisplayName + ": " + downloaded.Data.GetAttribute("width", "?") + "x"
                + downloaded.Data.GetAttribute("height", "?") + " hexes");
            Call(service.submitMapRating, () => service.SubmitMapRating(map.MapId, "good", 4, 1));
            var ratings = Call(service.getMapRatings, () => service.GetMapRatings(map.MapId));
            Console.WriteLine("Ratings of " + map.DisplayName + ": " + string.Join(", ", ratings.ratings.Select(each => each.rating + " " + each.comment)));
        }
        // Deletion goes by the name prefix over every descriptor the server returns, so any map
        // named "Online ..." is removed.
        foreach (var map in Call(service.getMapDescriptors, () => service.GetMapDescriptors()).descriptors.Where(map => map.name.StartsWith("Online ")))
            Call(service.deleteMap, () => service.DeleteMap(map.id));
        Console.WriteLine("Online maps left after deleting: " + Call(service.getMapDescriptors, () => service.GetMapDescriptors()).descriptors.Count());
    }

    // The league menu, through the application's LeagueManager: create, list, leave, join with the
    // password, the details, leave.
    private static void Leagues()
    {
        var leagues = _app.LeagueManager;
        var service = _app.Web.LeagueService;
        int me = _app.Multiplayer.CurrentUser.userId;
        string name = "League of " + _app.Multiplayer.CurrentUser.name;
        // A null reply stops before any other league call.
        var created = Call(service.createLeague, () => leagues.CreateLeague(name, "flag", "pw"));
        if (created == null)
            return;
        Console.WriteLine("Created league " + created.league_id + " " + name);
        Console.WriteLine("Leagues: " + string.Join(", ", Call(service.getLeagues, () => leagues.GetLeagues()).leagues.Select(each => each.name + " (" + each.playerCount + ")")));
        // Leaving right after creating makes the two joins below meaningful: first a wrong
        // password, then the right one.
        Call(service.leaveLeague, () => leagues.LeaveLeague(me, created.league_id));
        Console.WriteLine("Join with a wrong password: " + Call(service.joinLeague, () => leagues.JoinLeague(me, created.league_id, "wrong")).result);
        Console.WriteLine("Join with the password: " + Call(service.joinLeague, () => leagues.JoinLeague(me, created.league_id, "pw")).result);
        var details = Call(service.getLeagueDetails, () => leagues.GetLeagueDetails(created.league_id));
        Console.WriteLine("League " + details.league.name + " members: " + string.Join(", ", details.member.Select(each => each.user.name)));
        Call(service.leaveLeague, () => leagues.LeaveLeague(me, created.league_id));
        // The count is taken after the second leave.
        Console.WriteLine("My leagues after leaving: " + Call(service.getMyLeagues, () => leagues.GetMyLeagues(me)).myLeagues.Length);
    }

    // The signed-in user's achievements and stats as the server now reports them.
    private static void Achievements()
    {
        var achievements = _app.Achievements;
        // init sends the request, and Call waits for the getUserAchievements reply before the
        // dictionaries below are read.
        Call(_app.Web.AchievementService.getUserAchievements, () => achievements.init(_app.Multiplayer.CurrentUser.userId));
        // Ids and stats are sorted so the output has a stable order.
        Console.WriteLine("Achievements of " + _app.Multiplayer.CurrentUser.name + ": "
            + string.Join(",", achievements.userAchievements.Keys.OrderBy(id => id)) + "; stats "
            + string.Join(", ", achievements.userStats.Values.OrderBy(stat => stat.stat_id).Select(stat => stat.stat_id + "=" + stat.value)));
    }

    // The chat window: "--chat" logs in and joins #lobby; "--say text" sends it to the channel once
    // "--chat-with nick" is there, else it waits for a message; "--whisper nick" sends a private
    // message; then logs out.
    private static void Chat(string channel)
    {
        var chat = _app.Chat;
        // These handlers stay attached after logout.
        chat.StateChanged += state => Console.WriteLine("Chat " + state);
        chat.ChatError += error => Console.WriteLine("Chat error: " + error);
        chat.Login();
        // Without a login within 20 seconds it returns at once, and no logout is sent.
        if (!Until(() => chat.State == ChatConnection.ChatState.loggedIn))
            return;
        // An empty "--chat" argument means #lobby.
        IrcChannel lobby = chat.JoinChannel(channel == "" ? "#lobby" : channel);
        // Only the newest message is printed on each change.
        lobby.MessagesChanged += each => { var message = each.Messages.Last(); Console.WriteLine(each.name + " <" + message.Sender + "> to " + message.Target + ": " + message.Message); };
        string other = Arg("chat-with", "");
        // Waits up to 60 seconds for the "--chat-with" user; a timeout still goes on.
        Until(() => lobby.Users.Any(user => user.name == other), 60);
        Console.WriteLine("In " + lobby.name + ": " + string.Join(", ", lobby.Users.Select(user => user.name)));
        if (_args.ContainsKey("say"))
            chat.SendMessage(lobby.name, Arg("say", "hello"));
        else
            Until(() => lobby.Messages.Any(message => message.Sender == other), 60);
        if (_args.ContainsKey("whisper"))
        {
            chat.SendMessage(Arg("whisper", "nobody"), "are you there?");
            // A condition that never holds turns Until into a plain 2-second wait that keeps
            // frames running while the whisper goes out.
            Until(() => false, 2);
        }
        // One more second of frames runs before logout.
        Until(() => false, 1);
        chat.Logout();
        Console.WriteLine("Chat state after logout: " + chat.State);
    }
}
