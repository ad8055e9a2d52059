/*
 * Runs the turn cycle over an ordered list of players and announces each step through events.
 * Turns advance only through ExecuteOrder. An EndTurn order fires the ending events for the
 * current player, and a BeginTurn order moves to the next player, wrapping to the first one and
 * starting a new round after the last. Start begins a fresh game at the first player, round 1,
 * turn 1, while Deserialize stores the saved team, round and turn that StartAfterLoad later
 * resumes from. The class also saves and loads the player list and answers alliance and game-mode
 * questions from it.
 */
using System;
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Orders;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;

namespace GalsaNia.BW.Game.Core.Game
{
    public class GameProcessor : IOrderExecuter, IRegistryEntry
    {
        public event EventHandler<GameProcessorEventArgs> GameStarted;
        public event EventHandler<GameProcessorEventArgs> RoundStarted;
        public event EventHandler<GameProcessorEventArgs> TurnStarted;
        public event EventHandler<EventArgs> GameStopped;
        public event EventHandler<EventArgs> RoundEnded;

        public event EventHandler<PlayerEventArgs> TurnEnding;
        public event EventHandler<PlayerEventArgs> TurnEnded;

        /// <summary>
        /// List order is turn order; _currentPlayerIdx indexes into it.
        /// </summary>
        List<Player> _players;
        Player _currentPlayer;
        int _currentPlayerIdx;
        /// <summary>
        /// Set by StartTurn whenever a local human's turn starts, and cleared together with the
        /// players.
        /// </summary>
        Player _lastLocalHuman = null;
        /// <summary>
        /// These three values are staged by Deserialize and used by StartAfterLoad.
        /// </summary>
        int _startTeam;
        int _startRound;
        int _startTurn;
        /// <summary>
        /// True only while StartAfterLoad runs Start, so the start events can report a resumed
        /// game.
        /// </summary>
        bool _startAfterLoad;

        public Player CurrentPlayer { get { return _currentPlayer; } }
        public Player LastLocalHuman {
            get {
                // Before any local human has had a turn, falls back to the last local human in the
                // list, or null when there is none.
                if (_lastLocalHuman != null) return _lastLocalHuman;
            	return _players.FindLast(player => player.PlayerType == PlayerType.LocalHuman);
            }
        }

        public Player NextPlayer {
            // Wraps around: with three players at index 2, (2+1)%3 gives index 0, the first
            // player.
            get { return _players[(_currentPlayerIdx + 1) % _players.Count]; }
        }

        public int CurrentRound { get; private set; }
        public int CurrentTurn { get; private set; }

        public GameProcessor(GameInstance game)
        {
            _players = new List<Player>();
        }

        public void AddPlayer(Player player)
        {
            _players.Add(player);
        }

        public Player GetPlayer(int team)
        {
            foreach (Player p in _players)
            {
                if (p.Team == team)
                    return p;
            }
            return null;
        }

        public void ClearPlayers()
        {
            _players.Clear();
            _lastLocalHuman = null;
        }

        /// <summary>
        /// Needs at least one player, because _players[0] throws on an empty list.
        /// </summary>
        public void Start()
        {
            Logger.Log("Start Game Processor...");
            _startAfterLoad = false;

            Start(_players[0].Team, 1, 1);
        }

        public void Stop()
        {
            ClearPlayers();
            FireGameStopped();
        }

        public void StartAfterLoad()
        {
            Logger.Log("Game Processor starting the game after loading...");
            _startAfterLoad = true;
            Start(_startTeam, _startRound, _startTurn);
            _startAfterLoad = false;
        }

        /// <summary>
        /// All counters are set before any event fires, so handlers of GameStarted, RoundStarted
        /// and TurnStarted see the restored position.
        /// </summary>
        void Start(int activeTeam, int round, int turn)
        {
            _currentPlayer = GetPlayer(activeTeam);
            CurrentTurn = turn; // CurrentTurn is incremented in beginTurn, so we need to set it back here.
            _currentPlayerIdx = _players.IndexOf(_currentPlayer);
            CurrentRound = round;
            FireGameStarted();
            FireRoundStarted();
            StartTurn();
        }

        /// <summary>
        /// Fires TurnEnding and then TurnEnded for the player whose turn closes, plus RoundEnded
        /// when that player is last in the list. It does not advance; a following BeginTurn order
        /// does that.
        /// </summary>
        bool EndTurn()
        {
            Logger.Log("End Turn");
            FireTurnEnding(_currentPlayer);
            FireTurnEnded(_currentPlayer);
            if (_currentPlayerIdx == (_players.Count - 1))
                FireRoundEnded();
            return true;
        }

        /// <summary>
        /// Example with three players: at index 2, round 4, turn 12, the index wraps to 0, the
        /// round becomes 5 and RoundStarted fires before the new player's TurnStarted; the turn
        /// becomes 13, since turns are never reset.
        /// </summary>
        bool BeginTurn()
        {
            Logger.Log("Begin Turn");
            _currentPlayerIdx++;
            CurrentTurn++;
            if (_currentPlayerIdx >= _players.Count) {
                _currentPlayerIdx = 0;
                CurrentRound++;
                FireRoundStarted();
            }
            _currentPlayer = _players[_currentPlayerIdx];
            StartTurn();
            return true;
        }

        void FireRoundStarted()
        {
            if (RoundStarted != null)
                RoundStarted(this, new GameProcessorEventArgs(null, _startAfterLoad));
        }

        void FireRoundEnded()
        {
            if (RoundEnded != null)
                RoundEnded(this, EventArgs.Empty);
        }

        void StartTurn()
        {
            if (_currentPlayer.PlayerType == PlayerType.LocalHuman)
                _lastLocalHuman = _currentPlayer;
            FireTurnStarted(_currentPlayer);
        }

        void FireGameStopped()
        {
            if (GameStopped != null)
                GameStopped(this, EventArgs.Empty);
        }

        void FireGameStarted()
        {
            if (GameStarted != null)
                GameStarted(this, new GameProcessorEventArgs(null, _startAfterLoad));
        }

        void FireTurnEnding(Player currentPlayer)
        {
            if (TurnEnding != null) TurnEnding(this, new PlayerEventArgs(currentPlayer));
        }

        void FireTurnEnded(Player currentPlayer)
        {
            if (TurnEnded != null) TurnEnded(this, new PlayerEventArgs(currentPlayer));
        }

        void FireTurnStarted(Player nextPlayer)
        {
            if (TurnStarted != null)
                TurnStarted(this, new GameProcessorEventArgs(nextPlayer, _startAfterLoad));
        }

        #region Serialization

        public IEnumerable<Player> GetPlayers()
        {
            return _players;
        }

        public void Serialize(IGraphSerializer processorNode)
        {
            // With no players nothing is written, so a later Deserialize finds no players node and
            // keeps its state.
            if (_players.Count == 0) return;
            // When no turn has started yet, the first player is saved as the active one.
            Player activePlayer = (CurrentPlayer != null) ? CurrentPlayer : _players[0];
            processorNode.SetAttribute("currentTeam", activePlayer.Team);
            processorNode.SetAttribute("currentRound", CurrentRound);
            processorNode.SetAttribute("currentTurn", CurrentTurn);
            var playersNode = processorNode.CreateChildNode("players");
            foreach (Player p in GetPlayers())
            {
                var playerNode = playersNode.CreateChildNode("player");
                playerNode.SetAttribute("name", p.Name);
                playerNode.SetAttribute("team", p.Team);
                playerNode.SetAttribute("type", p.PlayerType);
                // Only the red, green and blue bytes are stored, as in "255,128,0"; alpha is not
                // kept.
                playerNode.SetAttribute("color", string.Format("{0},{1},{2}", p.Color.RedByte, p.Color.GreenByte, p.Color.BlueByte));
                if (p.AlliedTeams != null)
                {
                    foreach (int ally in p.AlliedTeams)
                    {
                        var allyNode = playerNode.CreateChildNode("ally");
                        allyNode.SetAttribute("team", ally);
                    }
                }
            }
        }

        public void Deserialize(IGraphSerializer processorNode)
        {
            var playersNode = processorNode.GetChildNode("players");
            // A save without a players node leaves the players and the staged start values
            // unchanged.
            if (playersNode == null) return;
            int activeTeam = processorNode.GetAttribute("currentTeam", 0);
            int round = processorNode.GetAttribute("currentRound", 0);
            // Missing attributes default to 0.
            int turn = processorNode.GetAttribute("currentTurn", 0);

            // Players are read before ClearPlayers, so the current list is replaced only after
            // loading has finished.
            var players = LoadPlayers(processorNode);
            Player activePlayer = null;
            ClearPlayers();
            foreach (Player p in players)
            {
                AddPlayer(p);
                if (p.Team == activeTeam)
                    activePlayer = p;
            }
            // A saved team that matches no loaded player falls back to the first player; with no
            // players, the saved team number is kept as it is.
            if (activePlayer == null && _players.Count > 0)
                activePlayer = _players[0];
            _startTeam = (activePlayer != null) ? activePlayer.Team : activeTeam; // Set to the team saved for the save game
            _startRound = round;
            _startTurn = turn;
        }

        public bool IsHotSeat()
        {
            // True when every player is a local human, which includes an empty list.
            bool hotseat = true;
            foreach (Player player in _players)
            {
                if (player.PlayerType != PlayerType.LocalHuman)
                   hotseat = false;
            }
            return hotseat;
        }

        public bool IsSinglePlayer()
        {
            int humans = 0;
            foreach (Player player in _players)
            {
                // Remote players count as humans here, so the game is single player only when
                // exactly one local or remote human takes part.
                if (player.PlayerType == PlayerType.LocalHuman || player.PlayerType == PlayerType.Remote)
                    humans++;
            }
            return (humans == 1);
        }

        public static Player[] LoadPlayers(IGraphSerializer processorNode)
        {
            // A null node yields null rather than an empty array.
            if(processorNode == null) return null;
            List<Player> players = new List<Player>();
            var playersNode = processorNode.GetChildNode("players");
            foreach (var playerNode in playersNode.GetChildNodes("player"))
            {
                string name = playerNode.GetAttribute<string>("name", null);
                int team = playerNode.GetAttribute("team", 0);
                // Players without a type attribute load as local humans; otherwise the type is
                // parsed by enum member name.
                PlayerType type = PlayerType.LocalHuman;
                if (playerNode.HasAttribute("type"))
                    type = (PlayerType)Enum.Parse(typeof(PlayerType), playerNode.GetAttribute<string>("type", null));
                Player player = new Player(team, type);
                player.Name = name;
                player.Color = LoadColor(playerNode.GetAttribute("color", ""));
                List<int> teams = new List<int>();
                foreach (var allyNode in playerNode.GetChildNodes("ally"))
                {
                    int allyTeam = allyNode.GetAttribute("team", 0);
                    // Ally team 0 is dropped, in line with AreAllies and AreEnemies giving team 0
                    // no relations.
                    if (allyTeam > 0)
                        teams.Add(allyTeam);
                }
                player.AlliedTeams = teams.ToArray();
                players.Add(player);
            }
            return players.ToArray();
        }

        static Pixelpracht.Drawing.Color LoadColor(string colorstring)
        {
            // An empty string splits into one part and so yields the default red; a part that is
            // not a number or lies outside 0..255 makes byte.Parse throw.
            string[] rgba = colorstring.Split(',');
            // Default color: RED
            Pixelpracht.Drawing.Color result = new Pixelpracht.Drawing.Color(1, 0, 0, 1);
            if (rgba.Length == 3)
            {
                result.RedByte = byte.Parse(rgba[0]);
                result.GreenByte = byte.Parse(rgba[1]);
                result.BlueByte = byte.Parse(rgba[2]);
            }
            return result;
        }

        public bool ExecuteOrder(Order o)
        {
            // Only BeginTurn and EndTurn are handled; any other action returns false and changes
            // nothing.
            switch ((o as PlayerOrder).Action)
            {
            case PlayerOrder.ActionType.BeginTurn:
                return BeginTurn();
            case PlayerOrder.ActionType.EndTurn:
                return EndTurn();
            }
            return false;
        }

        public string UniqueID
        {
            get { return "Processor"; }
        }

        internal bool AreAllies(int team1, int team2)
        {
            // Team 0 has no allies, not even itself.
            if(team1 == 0 || team2 == 0)
                return false;
            if (team1 == team2)
                return true;
            // Only team1's ally list is consulted, so the answer can differ when the two teams are
            // swapped.
            var player1 = GetPlayer(team1);
            if (player1 == null) return false;
            return player1.HasAlly(team2);
        }

        internal bool AreEnemies(int team1, int team2)
        {
            if (team1 == 0 || team2 == 0)
                return false;
            if (team1 == team2)
                return false;
            // An unknown team1 counts as not hostile; otherwise any team missing from its ally
            // list is an enemy.
            var player1 = GetPlayer(team1);
            if (player1 == null) return false;
            return !player1.HasAlly(team2);
        }
        #endregion
    }
}
