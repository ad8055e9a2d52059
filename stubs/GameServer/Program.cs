// Stand-in of the game's own web server, for local runs and tests only.
// A console program: HttpListener on 127.0.0.1 (and localhost), all state in memory, lost at exit.
// It answers the JSON-RPC calls of src/Core/WebServices (POST /api/<service>.php, the method in the
// body) and the portal's form post (POST /portalapi) from what it was sent before: users sign up
// on their first sign-in, games keep their players, turns, orders and savegames, maps their data
// and ratings, leagues their members, users their watchlist, messages, achievements and stats.
// Nothing is reported as bought. Errors go in the reply body with status 200, as the client reads
// them. The user and game of the session-bound calls come from the SID cookie.
// Run: dotnet run --project stubs/GameServer -- --port 8080 [--version <client version>]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class RpcException : Exception
    {
        public int Code;

        public RpcException(int code, string message) : base(message)
        {
            Code = code;
        }
    }

    public class User
    {
        public int Id;
        public string Email;
        public string Name;
        public string Password;
        public HashSet<string> Tokens = new HashSet<string>();
        public string AvatarId = "1;1;1";
        public string Realname = "";
        public string Hometown = "";
        public string Languages = "";
        public string Registered = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
        public string LastLogin;
        public List<int> Watchlist = new List<int>();
        public Dictionary<int, int> Achievements = new Dictionary<int, int>();
        public Dictionary<int, int> Stats = new Dictionary<int, int>();
    }

    public class Player
    {
        public int PlayerId;
        public int UserId;
        public int Team;
        public string Name;
        public string Color;
        public string State = "invited";
        public bool ReceiveMails;
        public string LastMessage = "";
        public int Alliance;
        public int GameValue;
        public string Savegame;
    }

    public class Turn
    {
        public int TurnId;
        public int PlayerId;
        public List<JsonObject> Orders = new List<JsonObject>();
        public bool Closed;
    }

    public class Game
    {
        public int Id;
        public string Name;
        public string MapGuid;
        public string MapData;
        public int MaxResponseTime;
        public string State = "open";
        public int WinnerId;
        public List<Player> Players = new List<Player>();
        public SortedDictionary<int, Turn> Turns = new SortedDictionary<int, Turn>();
    }

    public class Map
    {
        public int Id;
        public int OwnerId;
        public JsonObject Descriptor;
        public string Data;
        public int Revision;
        public Dictionary<int, JsonObject> Ratings = new Dictionary<int, JsonObject>();
    }

    public class League
    {
        public int Id;
        public string Name;
        public string Image;
        public string Password;
        public int OwnerId;
        public List<int> Members = new List<int>();
    }

    public class Message
    {
        public int Id;
        public int SenderId;
        public int ReceiverId;
        public string Text;
        public bool Read;
        public bool Discarded;
    }

    public class Session
    {
        public int UserId;
        public int GameId;
    }

    public class Server
    {
        private readonly object _lock = new object();
        private readonly string _version;
        private int _nextId = 1;
        private readonly List<User> _users = new List<User>();
        private readonly Dictionary<string, Session> _sessions = new Dictionary<string, Session>();
        private readonly Dictionary<int, Game> _games = new Dictionary<int, Game>();
        private readonly Dictionary<int, Map> _maps = new Dictionary<int, Map>();
        private readonly Dictionary<int, League> _leagues = new Dictionary<int, League>();
        private readonly List<Message> _messages = new List<Message>();

        public Server(string version)
        {
            _version = version;
        }

        public static void Main(string[] args)
        {
            int port = 8080;
            string version = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
                if (args[i] == "--version")
                    version = args[i + 1];
            }
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Prefixes.Add("http://localhost:" + port + "/");
            listener.Start();
            Console.WriteLine("Game server stand-in listening on http://127.0.0.1:" + port + "/");
            var server = new Server(version);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                System.Threading.ThreadPool.QueueUserWorkItem(_ => server.Handle(context));
            }
        }

        private void Handle(HttpListenerContext context)
        {
            string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
            Cookie cookie = context.Request.Cookies["SID"];
            string sid = cookie != null ? cookie.Value : null;
            string path = context.Request.Url.AbsolutePath;
            string reply;
            lock (_lock)
            {
                if (path.EndsWith("/portalapi"))
                    reply = Portal(body);
                else
                    reply = JsonRpc(path, body, ref sid);
            }
            if (sid != null && (cookie == null || cookie.Value != sid))
                context.Response.AppendHeader("Set-Cookie", "SID=" + sid + "; Path=/");
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            context.Response.StatusCode = 200;
            context.Response.ContentType = "application/json; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        // The portal hands out sign-in tokens; an unknown email signs up with its password.
        private string Portal(string body)
        {
            var form = new Dictionary<string, string>();
            foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                form[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
            string email = form.GetValueOrDefault("email");
            string password = form.GetValueOrDefault("password");
            var reply = new JsonObject { ["bwk_owner"] = false, ["bwk_ios_unlocked"] = false, ["bwk_android_unlocked"] = false };
            User user = email == null ? null : SignIn(email, password);
            if (user == null)
            {
                reply["success"] = false;
                reply["error"] = "wrong email or password";
                return reply.ToJsonString();
            }
            string token = Guid.NewGuid().ToString("N");
            user.Tokens.Add(token);
            reply["success"] = true;
            reply["access_token"] = token;
            return reply.ToJsonString();
        }

        private User SignIn(string emailOrName, string password)
        {
            User user = _users.FirstOrDefault(u => u.Email == emailOrName || u.Name == emailOrName);
            if (user == null)
            {
                string name = new string(emailOrName.Split('@')[0].Select(c => c == '.' ? '_' : c).Where(c => char.IsAsciiLetterOrDigit(c) || c == '_').ToArray());
                if (name.Length == 0 || char.IsDigit(name[0]))
                    name = "player" + name;
                name = name.Substring(0, Math.Min(name.Length, 31));
                while (_users.Any(u => u.Name == name))
                    name = name.Substring(0, Math.Min(name.Length, 28)) + _nextId;
                user = new User { Id = _nextId++, Email = emailOrName, Name = name, Password = password };
                _users.Add(user);
            }
            return user.Password == password ? user : null;
        }

        private string JsonRpc(string path, string body, ref string sid)
        {
            JsonNode id = null;
            var reply = new JsonObject { ["jsonrpc"] = "2.0" };
            try
            {
                JsonObject request = JsonNode.Parse(body).AsObject();
                id = request["id"];
                string method = (string)request["method"];
                JsonArray parameters = request["params"] as JsonArray ?? new JsonArray();
                Session session = sid != null ? _sessions.GetValueOrDefault(sid) : null;
                string service = Path.GetFileNameWithoutExtension(path);
                JsonNode result = Dispatch(service, method, parameters, ref session);
                if (session != null && (sid == null || _sessions.GetValueOrDefault(sid) != session))
                {
                    sid = Guid.NewGuid().ToString("N");
                    _sessions[sid] = session;
                }
                reply["result"] = result;
                reply["error"] = null;
            }
            catch (RpcException e)
            {
                reply["error"] = new JsonObject { ["code"] = e.Code, ["message"] = e.Message };
            }
            catch (Exception e) when (e is System.Text.Json.JsonException || e is InvalidOperationException || e is FormatException || e is NullReferenceException || e is ArgumentException)
            {
                reply["error"] = new JsonObject { ["code"] = -32602, ["message"] = "invalid params: " + e.Message };
            }
            reply["id"] = id == null ? null : id.DeepClone();
            return reply.ToJsonString();
        }

        private JsonNode Dispatch(string service, string method, JsonArray p, ref Session session)
        {
            if (method == "login" || method == "loginByToken")
            {
                if (_version != null && (string)p[2] != _version)
                    throw new RpcException(101, "wrong client version");
                string who = (string)p[0];
                User user = method == "login"
                    ? SignIn(who, (string)p[1])
                    : _users.FirstOrDefault(u => u.Email == who && u.Tokens.Contains((string)p[1]));
                if (user == null)
                    throw new RpcException(100, "login failed");
                user.LastLogin = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
                session = new Session { UserId = user.Id };
                return UserJson(user);
            }
            if (session == null)
                throw new RpcException(100, "not signed in");
            User me = UserById(session.UserId);
            JsonObject q = p.Count > 0 ? p[0] as JsonObject : null;
            switch (service + "." + method)
            {
                case "userservice.getProfile":
                    return ProfileJson(UserById((int)p[0]), me);
                case "userservice.getProfileByName":
                    return ProfileJson(UserByName((string)p[0]), me);
                case "userservice.updateProfile":
                    if ((int)q["userId"] != me.Id)
                        throw new RpcException(1, "only the own profile can be changed");
                    me.AvatarId = (string)q["avatar_id"];
                    me.Realname = (string)q["realname"];
                    me.Languages = (string)q["languages"];
                    me.Hometown = (string)q["hometown"];
                    return UserJson(me);
                case "userservice.getWatchlist":
                    User owner = UserById((int)p[0]);
                    return new JsonObject { ["watchlist"] = new JsonArray(owner.Watchlist.Select(f => WatchEntry(owner, UserById(f))).ToArray()) };
                case "userservice.addUserToWatchlist":
                case "userservice.removeUserFromWatchlist":
                    User friend = _users.FirstOrDefault(u => u.Name == (string)p[1]);
                    bool add = method == "addUserToWatchlist";
                    bool changed = friend != null && friend != me && (add ? !me.Watchlist.Contains(friend.Id) : me.Watchlist.Contains(friend.Id));
                    if (changed && add)
                        me.Watchlist.Add(friend.Id);
                    else if (changed)
                        me.Watchlist.Remove(friend.Id);
                    return new JsonObject { ["result"] = changed, ["entry"] = friend == null ? null : WatchEntry(me, friend) };
                case "userservice.getMessages":
                    return new JsonObject { ["messages"] = new JsonArray(_messages.Where(m => m.ReceiverId == me.Id && !m.Discarded).Select(MessageJson).ToArray()) };
                case "userservice.getMessage":
                    Message read = OwnMessage(me, (int)p[1]);
                    read.Read = true;
                    return new JsonObject { ["message"] = MessageJson(read) };
                case "userservice.sendMessage":
                    User receiver = UserByName((string)q["receiverName"]);
                    var message = new Message { Id = _nextId++, SenderId = me.Id, ReceiverId = receiver.Id, Text = (string)q["message"] };
                    _messages.Add(message);
                    return new JsonObject { ["result"] = true, ["id"] = message.Id };
                case "userservice.discardMessage":
                    OwnMessage(me, (int)p[1]).Discarded = true;
                    return new JsonObject { ["result"] = true };
                case "userservice.deleteMessage":
                    return new JsonObject { ["result"] = _messages.Remove(OwnMessage(me, (int)p[1])) };
                case "userservice.getGlobalMessages":
                    return new JsonObject { ["messages"] = new JsonArray() };

                case "gameservice.createGame":
                case "gameservice.createOpenGame":
                    return CreateGame(me, q, method == "createOpenGame");
                case "gameservice.getGames":
                    return new JsonObject { ["myGames"] = new JsonArray(_games.Values.Where(g => g.Players.Any(pl => pl.UserId == me.Id)).Select(GameJson).ToArray()) };
                case "gameservice.joinGame":
                    Game open = GameById((int)q["gameId"]);
                    Player slot = open.Players.FirstOrDefault(pl => pl.Team == (int)q["team"] && pl.UserId == 0);
                    if (slot == null || open.Players.Any(pl => pl.UserId == me.Id))
                        throw new RpcException(1, "no free slot for team " + q["team"]);
                    slot.UserId = me.Id;
                    slot.Name = me.Name;
                    slot.State = "joined";
                    if (open.Players.All(pl => pl.UserId != 0))
                        open.State = "running";
                    return new JsonObject { ["success"] = true, ["playerId"] = slot.PlayerId };
                case "gameservice.enterGame":
                    Game entered = MyGame(me, (int)q["gameId"]);
                    session.GameId = entered.Id;
                    return new JsonObject { ["game"] = GameJson(entered), ["mapData"] = entered.MapData, ["players"] = PlayersJson(entered) };
                case "gameservice.getPlayers":
                    return new JsonObject { ["players"] = PlayersJson(MyGame(me, (int)q["gameId"])) };
                case "gameservice.getTurns":
                    Game current = CurrentGame(me, session);
                    int lastKnown = (int)q["lastKnownTurn"];
                    return new JsonObject
                    {
                        ["turns"] = new JsonArray(current.Turns.Values.Where(t => t.Closed && t.TurnId > lastKnown).Select(t => TurnJson(current, t)).ToArray()),
                        ["pollCooldown"] = 3
                    };
                case "gameservice.getOrders":
                    Game ordersGame = CurrentGame(me, session);
                    Turn requested = ordersGame.Turns.GetValueOrDefault((int)q["turnId"]);
                    return new JsonObject { ["orders"] = new JsonArray(requested == null ? new JsonNode[0] : requested.Orders.Select(o => o.DeepClone()).ToArray()) };
                case "gameservice.logOrders":
                    return LogOrders(me, session, q);
                case "gameservice.endTurn":
                    Game turnGame = CurrentGame(me, session);
                    Turn ended = turnGame.Turns.GetValueOrDefault((int)q["turnId"]);
                    if (ended != null)
                        ended.Closed = true;
                    return new JsonObject { ["success"] = ended != null };
                case "gameservice.updateCurrentSavegame":
                    Game saved = CurrentGame(me, session);
                    saved.Players.First(pl => pl.UserId == me.Id).Savegame = (string)q["data"];
                    return new JsonObject { ["success"] = true };
                case "gameservice.abortGame":
                    Game aborted = MyGame(me, (int)q["gameId"]);
                    aborted.State = "aborted";
                    aborted.Players.First(pl => pl.UserId == me.Id).State = "lost";
                    return new JsonObject { ["success"] = true };
                case "gameservice.endGame":
                    Game finished = MyGame(me, (int)q["gameId"]);
                    finished.State = "ended";
                    finished.WinnerId = (int)q["winnerId"];
                    foreach (Player pl in finished.Players)
                        pl.State = pl.PlayerId == finished.WinnerId ? "won" : "lost";
                    return new JsonObject { ["success"] = true };
                case "gameservice.leaveGame":
                    Game left = MyGame(me, (int)q["gameId"]);
                    left.Players.First(pl => pl.UserId == me.Id).State = "left";
                    return new JsonObject { ["success"] = true };
                case "gameservice.setIngameMessage":
                    Player speaker = MyGame(me, (int)q["gameId"]).Players.First(pl => pl.UserId == me.Id);
                    speaker.ReceiveMails = (bool)q["receiveMails"];
                    speaker.LastMessage = (string)q["message"];
                    return new JsonObject { ["result"] = true };

                case "mapservice.getMapDescriptors":
                    return new JsonObject { ["descriptors"] = new JsonArray(_maps.Values.Select(MapJson).ToArray()) };
                case "mapservice.getMapData":
                    return new JsonObject { ["data"] = MapById((int)q["id"]).Data };
                case "mapservice.updateMap":
                    return UpdateMap(me, q);
                case "mapservice.deleteMap":
                    Map doomed = MapById((int)q["id"]);
                    if (doomed.OwnerId != me.Id)
                        throw new RpcException(1, "only the uploader can delete a map");
                    _maps.Remove(doomed.Id);
                    return new JsonObject { ["success"] = true };
                case "mapservice.getMapRatings":
                    return new JsonObject { ["ratings"] = new JsonArray(MapById((int)q["id"]).Ratings.Values.Select(r => r.DeepClone()).ToArray()) };
                case "mapservice.submitMapRating":
                    Map rated = MapById((int)q["id"]);
                    int rating = (int)q["rating"];
                    if (rating < 1 || rating > 5)
                        throw new RpcException(1, "a rating is 1 to 5");
                    rated.Ratings[me.Id] = new JsonObject
                    {
                        ["user"] = UserJson(me), ["map_id"] = rated.Id, ["rating"] = rating,
                        ["comment"] = (string)q["comment"], ["revision"] = (int)q["revision"]
                    };
                    return new JsonObject { ["result"] = true };

                case "leagueservice.getLeagues":
                    return new JsonObject { ["leagues"] = new JsonArray(_leagues.Values.Select(LeagueJson).ToArray()) };
                case "leagueservice.getMyLeagues":
                    int memberId = (int)p[0];
                    return new JsonObject { ["myLeagues"] = new JsonArray(_leagues.Values.Where(l => l.Members.Contains(memberId)).Select(LeagueJson).ToArray()) };
                case "leagueservice.createLeague":
                    string leagueName = (string)p[0];
                    if (string.IsNullOrEmpty(leagueName) || _leagues.Values.Any(l => l.Name == leagueName))
                        throw new RpcException(1, "league name missing or taken");
                    var league = new League { Id = _nextId++, Name = leagueName, Image = (string)p[1], Password = (string)p[2], OwnerId = me.Id };
                    league.Members.Add(me.Id);
                    _leagues[league.Id] = league;
                    return new JsonObject { ["result"] = true, ["league_id"] = league.Id };
                case "leagueservice.joinLeague":
                    League joined = LeagueById((int)p[1]);
                    bool admitted = string.IsNullOrEmpty(joined.Password) || joined.Password == (string)p[2];
                    if (admitted && !joined.Members.Contains(me.Id))
                        joined.Members.Add(me.Id);
                    return new JsonObject { ["result"] = admitted, ["league_id"] = joined.Id };
                case "leagueservice.leaveLeague":
                    League quit = LeagueById(q != null ? (int)q["league_id"] : (int)p[1]);
                    return new JsonObject { ["result"] = quit.Members.Remove(me.Id), ["league_id"] = quit.Id };
                case "leagueservice.getLeagueDetails":
                    League shown = LeagueById(q != null ? (int)q["league_id"] : (int)p[0]);
                    return new JsonObject { ["league"] = LeagueJson(shown), ["member"] = new JsonArray(shown.Members.Select(m => ProfileJson(UserById(m), me)).ToArray()) };

                case "achievementservice.getUserAchievements":
                    User achiever = UserById((int)p[0]);
                    return new JsonObject
                    {
                        ["achievements"] = new JsonArray(achiever.Achievements.Select(a => (JsonNode)new JsonObject { ["id"] = a.Value, ["achievement_id"] = a.Key, ["user_id"] = achiever.Id }).ToArray()),
                        ["stats"] = new JsonArray(achiever.Stats.Select(s => StatJson(achiever, s.Key)).ToArray())
                    };
                case "achievementservice.setAchievement":
                    int achievementId = (int)q["achievementId"];
                    bool isNew = !me.Achievements.ContainsKey(achievementId);
                    if (isNew)
                        me.Achievements[achievementId] = _nextId++;
                    return new JsonObject { ["result"] = isNew, ["result_id"] = me.Achievements[achievementId] };
                case "achievementservice.increaseStat":
                    int statId = (int)p[0];
                    me.Stats[statId] = me.Stats.GetValueOrDefault(statId) + 1;
                    return StatJson(me, statId);
            }
            throw new RpcException(-32601, "method not found: " + service + "." + method);
        }

        private JsonNode CreateGame(User me, JsonObject q, bool open)
        {
            var game = new Game
            {
                Id = _nextId++, Name = (string)q["name"], MapGuid = (string)q["mapGuid"], MapData = (string)q["mapData"],
                MaxResponseTime = (int)q["maxResponseTime"]
            };
            if (string.IsNullOrEmpty(game.MapData))
                throw new RpcException(102, "invalid map data");
            foreach (JsonNode node in q["players"].AsArray())
            {
                var player = new Player
                {
                    PlayerId = _nextId++, UserId = (int?)node["userId"] ?? 0, Team = (int)node["team"],
                    Name = (string)node["name"], Color = (string)node["color"]
                };
                // Invited players are named; an open slot has neither user nor name.
                User invited = player.UserId != 0 ? UserById(player.UserId) : !open && !string.IsNullOrEmpty(player.Name) ? UserByName(player.Name) : null;
                if (invited != null)
                {
                    player.UserId = invited.Id;
                    player.Name = invited.Name;
                }
                game.Players.Add(player);
            }
            Player creator = game.Players.FirstOrDefault(pl => pl.UserId == me.Id) ?? game.Players.FirstOrDefault(pl => pl.UserId == 0);
            if (creator == null)
                throw new RpcException(1, "no slot for the creator");
            creator.UserId = me.Id;
            creator.Name = me.Name;
            creator.State = "joined";
            if (game.Players.All(pl => pl.UserId != 0))
                game.State = "running";
            _games[game.Id] = game;
            return new JsonObject { ["id"] = game.Id, ["ranked"] = false };
        }

        // Orders are filed under their turn; closeTurn makes the turn readable by getTurns.
        private JsonNode LogOrders(User me, Session session, JsonObject q)
        {
            Game game = CurrentGame(me, session);
            Player player = game.Players.First(pl => pl.UserId == me.Id);
            int turnId = (int)q["turnId"];
            Turn turn = game.Turns.GetValueOrDefault(turnId);
            if (turn == null)
                game.Turns[turnId] = turn = new Turn { TurnId = turnId, PlayerId = player.PlayerId };
            if (turn.Closed)
                throw new RpcException(1, "turn " + turnId + " is closed");
            foreach (JsonNode order in q["orders"].AsArray())
                if (!turn.Orders.Any(o => (int)o["orderId"] == (int)order["orderId"]))
                    turn.Orders.Add(order.DeepClone().AsObject());
            player.GameValue = (int)q["gameValue"];
            turn.Closed = (bool)q["closeTurn"];
            return new JsonObject { ["success"] = true };
        }

        private JsonNode UpdateMap(User me, JsonObject q)
        {
            JsonObject descriptor = q["mapDescriptor"].DeepClone().AsObject();
            string data = (string)q["mapData"];
            if (string.IsNullOrEmpty(data))
                throw new RpcException(102, "invalid map data");
            string uid = (string)descriptor["uid"];
            Map map = _maps.Values.FirstOrDefault(m => (string)m.Descriptor["uid"] == uid);
            if (map != null && map.OwnerId != me.Id)
                throw new RpcException(1, "the map belongs to another user");
            if (map == null)
            {
                map = new Map { Id = _nextId++, OwnerId = me.Id };
                _maps[map.Id] = map;
            }
            map.Revision++;
            map.Descriptor = descriptor;
            map.Data = data;
            return new JsonObject { ["success"] = true, ["id"] = map.Id };
        }

        private User UserById(int id)
        {
            return _users.FirstOrDefault(u => u.Id == id) ?? throw new RpcException(1, "no user " + id);
        }

        private User UserByName(string name)
        {
            return _users.FirstOrDefault(u => u.Name == name) ?? throw new RpcException(1, "no user " + name);
        }

        private Game GameById(int id)
        {
            return _games.GetValueOrDefault(id) ?? throw new RpcException(1, "no game " + id);
        }

        private Game MyGame(User me, int id)
        {
            Game game = GameById(id);
            if (!game.Players.Any(pl => pl.UserId == me.Id))
                throw new RpcException(1, "not a player of game " + id);
            return game;
        }

        private Game CurrentGame(User me, Session session)
        {
            if (session.GameId == 0)
                throw new RpcException(1, "no game entered");
            return MyGame(me, session.GameId);
        }

        private Map MapById(int id)
        {
            return _maps.GetValueOrDefault(id) ?? throw new RpcException(1, "no map " + id);
        }

        private League LeagueById(int id)
        {
            return _leagues.GetValueOrDefault(id) ?? throw new RpcException(1, "no league " + id);
        }

        private Message OwnMessage(User me, int id)
        {
            return _messages.FirstOrDefault(m => m.Id == id && m.ReceiverId == me.Id) ?? throw new RpcException(1, "no message " + id);
        }

        private static JsonObject UserJson(User u)
        {
            return new JsonObject
            {
                ["name"] = u.Name, ["userId"] = u.Id, ["avatar_id"] = u.AvatarId, ["registered"] = u.Registered,
                ["last_login"] = u.LastLogin, ["realname"] = u.Realname, ["hometown"] = u.Hometown, ["languages"] = u.Languages
            };
        }

        private JsonObject ProfileJson(User u, User viewer)
        {
            List<Game> games = _games.Values.Where(g => g.Players.Any(pl => pl.UserId == u.Id)).ToList();
            return new JsonObject
            {
                ["user"] = UserJson(u),
                ["mp_stats"] = new JsonObject(),
                ["played_matches"] = games.Count,
                ["finished_matches"] = games.Count(g => g.State == "ended" || g.State == "aborted"),
                ["won_matches"] = games.Count(g => g.State == "ended" && g.Players.Any(pl => pl.UserId == u.Id && pl.PlayerId == g.WinnerId)),
                ["on_watchlist"] = viewer.Watchlist.Contains(u.Id),
                ["on_blocklist"] = false
            };
        }

        private static JsonNode WatchEntry(User owner, User friend)
        {
            return new JsonObject { ["id"] = owner.Id * 100000 + friend.Id, ["user_id"] = owner.Id, ["friend_id"] = friend.Id, ["friend_name"] = friend.Name };
        }

        private JsonNode MessageJson(Message m)
        {
            return new JsonObject
            {
                ["message"] = new JsonObject { ["id"] = m.Id, ["sender"] = UserById(m.SenderId).Name, ["receiver"] = UserById(m.ReceiverId).Name, ["message"] = m.Text },
                ["info"] = new JsonObject { ["id"] = m.Id, ["user_id"] = m.ReceiverId, ["msg_id"] = m.Id, ["read"] = m.Read, ["discarded"] = m.Discarded, ["deleted"] = false }
            };
        }

        private static JsonArray PlayersJson(Game g)
        {
            return new JsonArray(g.Players.Select(pl => (JsonNode)new JsonObject
            {
                ["playerId"] = pl.PlayerId, ["userId"] = pl.UserId, ["gameId"] = g.Id, ["team"] = pl.Team, ["name"] = pl.Name,
                ["color"] = pl.Color, ["state"] = pl.State, ["receive_mails"] = pl.ReceiveMails, ["last_message"] = pl.LastMessage,
                ["alliance"] = pl.Alliance, ["gameValue"] = pl.GameValue, ["rating"] = 0,
                ["savegameId"] = pl.Savegame == null ? 0 : pl.PlayerId,
                ["savegame"] = pl.Savegame == null ? null : new JsonObject { ["savegameId"] = pl.PlayerId, ["data"] = pl.Savegame }
            }).ToArray());
        }

        private static JsonNode GameJson(Game g)
        {
            return new JsonObject { ["gameId"] = g.Id, ["name"] = g.Name, ["state"] = g.State, ["players"] = PlayersJson(g) };
        }

        private static JsonNode TurnJson(Game g, Turn t)
        {
            var orders = t.Orders.Select(o => (int)o["orderId"]).DefaultIfEmpty(0);
            return new JsonObject
            {
                ["turnId"] = t.TurnId, ["gameId"] = g.Id, ["playerId"] = t.PlayerId, ["minOrderId"] = orders.Min(), ["maxOrderId"] = orders.Max(),
                ["turnData"] = "<orders>" + string.Concat(t.Orders.Select(o => (string)o["orderData"])) + "</orders>"
            };
        }

        private static JsonNode MapJson(Map m)
        {
            JsonObject d = m.Descriptor.DeepClone().AsObject();
            d["id"] = m.Id;
            d["revision"] = m.Revision;
            return d;
        }

        private JsonNode LeagueJson(League l)
        {
            List<User> members = l.Members.Select(UserById).ToList();
            double skill = members.Count == 0 ? 0 : members.Average(u => (double)_games.Values.Count(g => g.State == "ended" && g.Players.Any(pl => pl.UserId == u.Id && pl.PlayerId == g.WinnerId)));
            return new JsonObject
            {
                ["id"] = l.Id, ["name"] = l.Name, ["image"] = l.Image, ["password"] = "",
                ["playerCount"] = l.Members.Count, ["owner"] = UserById(l.OwnerId).Name, ["average_skill"] = skill
            };
        }

        private static JsonNode StatJson(User u, int statId)
        {
            return new JsonObject { ["id"] = u.Id * 1000 + statId, ["stat_id"] = statId, ["user_id"] = u.Id, ["value"] = u.Stats[statId] };
        }
    }
}
