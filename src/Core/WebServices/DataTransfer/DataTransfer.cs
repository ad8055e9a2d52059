/*
 * Plain data holders for the requests and responses exchanged about online games: entering,
 * creating and ending a game, plus the reply to a watchlist change. They carry no logic. Some
 * classes expose auto-properties and others public fields, and related classes reuse names such as
 * gameId and mapData.
 */
using System;
using GalsaNia.BW.Game.Core.Messaging;
using GalsaNia.BW.Game.Core.Model;
using UnityEngine;

using Object = UnityEngine.Object;

namespace GalsaNia.BW.Game.Core.WebServices.DataTransfer
{
    public class EnterGameRequest
    {
        public int gameId { get; set; }
    }

    public class EnterGameResponse
    {
        public OnlineGameDescriptor game { get; set; }

        public string mapData { get; set; }

        public OnlineGamePlayer[] players { get; set; }
    }

    public class EndGameRequest
    {
        public int gameId;
        public int winnerId;
    }

    public class EndGameResponse
    {
        public bool success;
    }

    /// <summary>
    /// A create request carries the players and the map contents in mapData, alongside the map's
    /// mapGuid.
    /// </summary>
    public class CreateGameRequest
    {
        public OnlineGamePlayer[] players { get; set; }

        public string mapGuid { get; set; }

        public string mapData { get; set; }

        public string name { get; set; }

        public int maxResponseTime { get; set; }

        public bool tryRanked { get; set; }
    }

    public class CreateGameResponse
    {
        public int id;

        public bool ranked;
    }

    public class SetWatchlistResponse
    {
        public bool result { get; set; }

        public WatchlistEntry entry { get; set; }
    }
}
