/*
 * Describes a pending online game as public mutable fields set by the constructor: name, map Guid,
 * players, maximum response time, a ranked request and an Open or Private state.
 */
using GalsaNia.BW.Game.Core.Model;

namespace GalsaNia.BW.Game.Core.Multiplayer {
    public class PendingOnlineGame {
        public enum GameState {
            Open = 0,
            Private = 1
        }

        public PendingOnlineGame(string name, System.Guid mapGuid, OnlineGamePlayer[] players, int maxResponseTime, bool tryRanked, GameState state)
        {
            Name = name;
            MapGuid = mapGuid;
            // The array is stored as passed, so later changes the caller makes to its elements
            // show through here.
            Players = players;
            MaxResponseTime = maxResponseTime;
            TryRanked = tryRanked;
            State = state;
        }

        public string Name;
        public System.Guid MapGuid;
        public OnlineGamePlayer[] Players;
        public int MaxResponseTime;
        public bool TryRanked;
        public GameState State;
    }
}
