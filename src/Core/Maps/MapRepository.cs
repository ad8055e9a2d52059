/*
 * Keeps the catalogue of map descriptors, grouped by classification name, and serves map data to
 * callers. Bundled maps are read from a manifest by LoadMaps, which also caches each map's data by
 * uid; online descriptors come from the map service and replace the Custom and CustomChallenge
 * lists when the response arrives. Data requests are queued by GetMapDataByGuid and resolved in
 * Update, either from the cache or by one service fetch at a time tracked in
 * _currentMapDataRequestGuid. The descriptors also supply translated map descriptions through
 * Translate.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Geometry2D;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Utils;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.WebServices;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;
using UnityEngine;
using System.Globalization;
using System.IO;
using GalsaNia.BW.Game.Core.I18n;

namespace GalsaNia.BW.Game.Core.Maps
{
    /// <summary>
    /// Carries one classification and its descriptor list; Maps is the repository's own list
    /// object, not a copy.
    /// </summary>
    public class MapRefreshEventArgs : EventArgs
    {
        public MapClassification Classification;
        public IEnumerable<MapDescriptor> Maps;

        public MapRefreshEventArgs(MapClassification classification, IEnumerable<MapDescriptor> maps)
        {
            this.Classification = classification;
            this.Maps = maps;
        }
    }

    public class MapRepository : ITranslationProvider
    {
        /// <summary>
        /// Uid of the map whose data is being fetched from the service; Guid.Empty means no fetch
        /// is in flight, which lets Update start the next one.
        /// </summary>
        private Guid _currentMapDataRequestGuid = Guid.Empty;

        public event EventHandler<MapRefreshEventArgs> OnMapsRefreshed;
        public delegate void MapRatingsLoadedDelegate(MapRating[] ratings);

        /// <summary>
        /// Descriptor lists keyed by the MapClassification name that ToString() produces.
        /// </summary>
        Dictionary<string, List<MapDescriptor>> _availableMaps;
        /// <summary>
        /// Map data of bundled maps keyed by descriptor uid string; filled by loadMapDescriptor and
        /// read by Update.
        /// </summary>
        Dictionary<string, MapData> _mapDataCache;
        /// <summary>
        /// Pending data requests; Update drops an entry once its update() returns true.
        /// </summary>
        List<MapDataRequest> _mapDataRequestQueue;
        ResourceManager _resources;
        MapService _mapService;
        /// <summary>
        /// Every known descriptor keyed by uid string, used by Translate; loading the same uid
        /// again overwrites the entry.
        /// </summary>
        private Dictionary<string, MapDescriptor> _mapDescriptorsByGuid;
        
        public MapRepository(ResourceManager resourceManager, MapService mapService)
        {
            _resources = resourceManager;
            _availableMaps = new Dictionary<string, List<MapDescriptor>>();
            _mapDataCache = new Dictionary<string, MapData>();
            _mapDataRequestQueue = new List<MapDataRequest>();
            _mapService = mapService;

            // Service results reach the repository only through these handlers; getMapData also
            // has an error handler so a failed fetch frees the in-flight slot.
            mapService.getMapDescriptors.onComplete += new GalsaNia.BW.Game.Core.Network.AsyncCall<GetMapDescriptorsResponse>.AsyncCallComplete(getMapDescriptors_onComplete);
            mapService.getMapData.onComplete += new GalsaNia.BW.Game.Core.Network.AsyncCall<GetMapDataResponse>.AsyncCallComplete(getMapData_onComplete);
            mapService.getMapData.onError += new GalsaNia.BW.Game.Core.Network.AsyncCall<GetMapDataResponse>.AsyncCallError(getMapData_onError);
            _mapDescriptorsByGuid = new Dictionary<string, MapDescriptor>();
        }

        private void getMapDescriptors_onComplete(GetMapDescriptorsResponse response)
        {
            // Both online lists are replaced rather than appended to, so each response fully
            // redefines them.
            _availableMaps[MapClassification.Custom.ToString()] = new List<MapDescriptor>();
            _availableMaps[MapClassification.CustomChallenge.ToString()] = new List<MapDescriptor>();
            foreach (OnlineMapDescriptor desc in response.descriptors)
            {
                // Without the full version only descriptors tagged Demo are kept; without train
                // content, descriptors tagged Trains are dropped.
                if (!GameApplication.FullVersionActivated && (desc.tags == null || !desc.tags.Contains("Demo")))
                    continue;
                if (!GameApplication.TrainContentActive && desc.tags != null && desc.tags.Contains("Trains"))
                    continue;
                MapDescriptor d = new MapDescriptor(desc);
                // Map types other than Multiplayer and Challenge go into neither list but are
                // still indexed by uid below.
                if (desc.mapType == OnlineMapType.Multiplayer)
                    _availableMaps[MapClassification.Custom.ToString()].Add(d);
                else if (desc.mapType == OnlineMapType.Challenge)
                    _availableMaps[MapClassification.CustomChallenge.ToString()].Add(d);
                _mapDescriptorsByGuid[new Guid(desc.uid).ToString()] = d;
            }
            // Listeners get two notifications, Custom first, each with the live list.
            if (OnMapsRefreshed != null)
            {
                OnMapsRefreshed(this, new MapRefreshEventArgs(MapClassification.Custom, _availableMaps[MapClassification.Custom.ToString()]));
                OnMapsRefreshed(this, new MapRefreshEventArgs(MapClassification.CustomChallenge, _availableMaps[MapClassification.CustomChallenge.ToString()]));
            }
        }

        private void getMapData_onComplete(GetMapDataResponse response)
        {
            MapData Data = new MapData();
            Data.Data = ResourceManager.UnpackBase64(response.data, "battleworldsmap");
            // Every queued request for the in-flight uid gets the same MapData instance; clearing
            // the uid afterwards lets Update start the next fetch.
            _mapDataRequestQueue.Where(request => request.Guid == _currentMapDataRequestGuid).ToList().ForEach(request => request.Data = Data);
            _currentMapDataRequestGuid = Guid.Empty;
        }
        private void getMapData_onError(JsonRpcError e)
        {
            // A failed fetch only frees the in-flight slot; the queued requests stay for Update to
            // handle.
            _currentMapDataRequestGuid = Guid.Empty;
        }

        public void RefreshCustomMapRepository()
        {
            // Asynchronous: the lists change, and OnMapsRefreshed fires, only when
            // getMapDescriptors_onComplete runs.
            _mapService.GetMapDescriptors();
        }
        
        public void LoadMaps(string streamingAssetsPath, string directory, MapClassification classification)
        {
            string type = classification.ToString();

            // Creating the list only on first use lets several directories add to the same
            // classification.
            if (!_availableMaps.ContainsKey(type))
                _availableMaps.Add(type, new List<MapDescriptor>());

            // The file paths come from the directory's manifest.xml.
            string[] files = _resources.GetFilePathsFromManifest(streamingAssetsPath, directory + "/manifest.xml", ".*");

            foreach (string file in files)
            {
                // Backslashes are turned into forward slashes before the file is read.
                MapDescriptor d = loadMapDescriptor(file.Replace("\\", "/"), directory);
                if (d != null)
                {
                    _availableMaps[type].Add(d);
                    _mapDescriptorsByGuid[d.Uid.ToString()] = d;
                }
                else
                {
                    Debug.Log("MapData is null.");
                }
            }
        }

        /// <summary>
        /// Custom classifications are answered later through a service refresh; any other
        /// classification raises OnMapsRefreshed at once with its loaded list, and one never loaded
        /// raises nothing.
        /// </summary>
        public void GetMaps(MapClassification classifaction)
        {
            string type = classifaction.ToString();
            if (classifaction == MapClassification.Custom || classifaction == MapClassification.CustomChallenge)
            {
                RefreshCustomMapRepository();
            }
            else if (_availableMaps.ContainsKey(type))
                if (OnMapsRefreshed != null)
                    OnMapsRefreshed(this, new MapRefreshEventArgs(classifaction, _availableMaps[type]));
        }

        /// <summary>
        /// Linear search across every classification list; Guid.Empty returns null at once, and the
        /// first match found wins.
        /// </summary>
        public MapDescriptor GetMapByGuid(Guid guid)
        {
            if (guid == Guid.Empty)
                return null;
            foreach (var entry in _availableMaps.Values)
            {
                foreach (var mapDescriptor in entry)
                {
                    if (mapDescriptor.Uid == guid)
                    {
                        return mapDescriptor;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A null callback or Guid.Empty is ignored without notice; otherwise the request is only
        /// queued and is resolved by later Update calls.
        /// </summary>
        public void GetMapDataByGuid(Guid guid, MapDataRequest.MapDataLoadedDelegate onLoaded)
        {
            if (onLoaded == null || guid == Guid.Empty)
                return;
            Core.Utils.Logger.Log("Load map with guid "+guid.ToString(), LogLevel.Log);
            _mapDataRequestQueue.Add(new MapDataRequest(guid, onLoaded));
        }

         
        /// <summary>
        /// Reads a descriptor file and caches its map data, taken from the same directory and base
        /// name with a .bwm extension; for example maps/a/foo.xml gives maps/a, the separator, then
        /// foo.bwm.
        /// </summary>
        private MapDescriptor loadMapDescriptor(string filename, string basePath)
        {
            var fileContents = _resources.GetFileContents(filename);
            var desc = MapDescriptorFromString(fileContents, basePath);
            var datafile = ".bwm";
            var mapDataName = Path.GetDirectoryName(filename) + Path.DirectorySeparatorChar + Path.GetFileNameWithoutExtension(filename) + datafile;

            var mapData = _resources.GetFileContents(mapDataName);
            MapData mapData2 = new MapData();
            mapData2.Name = Path.GetFileNameWithoutExtension(mapDataName);
            mapData2.Filename = filename;
            mapData2.Data = _resources.GetDataAsSerializer(mapData, "battleworldsmap");
            // The cache key is the uid string, the same form Update uses to look requests up.
            _mapDataCache[desc.Uid.ToString()] = mapData2;

            return desc;
        }

        public MapDescriptor MapDescriptorFromString(string descriptorData, string basePath)
        {
            IGraphSerializer serializer = _resources.GetDataAsSerializer(descriptorData, "battleworldsmapdescriptor");
            return MapDescriptorFromSerializer(basePath, serializer);
        }

        /// <summary>
        /// Every child node is optional; a missing one leaves that field as the MapDescriptor
        /// constructor set it, except PreviewImage and Tags, which this method always assigns.
        /// </summary>
        public MapDescriptor MapDescriptorFromSerializer(string basePath, IGraphSerializer serializer)
        {
            IGraphSerializer idNode              = serializer.GetChildNode("id");
            IGraphSerializer displayNameNode     = serializer.GetChildNode("displayName");
            IGraphSerializer playersNode         = serializer.GetChildNode("players");
            IGraphSerializer sizeNode            = serializer.GetChildNode("size");
            IGraphSerializer descriptionNode     = serializer.GetChildNode("description");
            IGraphSerializer previewImageNode    = serializer.GetChildNode("previewImage");
            IGraphSerializer tagsNode            = serializer.GetChildNode("tags");
            IGraphSerializer uidNode             = serializer.GetChildNode("uid");
            IGraphSerializer creatorNode         = serializer.GetChildNode("creator");
            IGraphSerializer overrideDescNode    = serializer.GetChildNode("overrideDescriptions");

            MapDescriptor descriptor = new MapDescriptor();

            // Numbers and the size enum are parsed strictly, so malformed text throws instead of
            // being skipped.
            if (null != idNode             ) descriptor.MapId      = Int32.Parse(idNode.Text.Trim());
            if (null != displayNameNode    ) descriptor.DisplayName = displayNameNode.Text.Trim();
            if (null != playersNode        ) descriptor.Players    = LoadPlayers(playersNode);
            if (null != sizeNode           ) descriptor.Size       = (MapDescriptor.MapSize) System.Enum.Parse(typeof(MapDescriptor.MapSize), sizeNode.Text.Trim());
            if (null != descriptionNode    ) descriptor.Description= descriptionNode.Text.Trim();
            if (null != creatorNode    ) descriptor.Creator= int.Parse(creatorNode.Text);
            // A preview is resolved only when the node has text and basePath is given. src
            // defaults to local; a local name is joined to basePath, a remote one is kept as is,
            // and any other src leaves PreviewImage unchanged.
            if (null != previewImageNode    && previewImageNode.Text.Trim() != string.Empty && basePath != null)
            {
                string source = previewImageNode.GetAttribute("src", "local");
                if (source == "local")
                    descriptor.PreviewImage = Path.Combine(basePath, previewImageNode.Text.Trim());
                else if (source == "remote")
                    descriptor.PreviewImage = previewImageNode.Text.Trim();
            }
            else
                descriptor.PreviewImage = string.Empty;

            // Each overrideDescription node gives language and text attributes, both defaulting to
            // an empty string.
            if (null != overrideDescNode)
                foreach (IGraphSerializer node in overrideDescNode.GetChildNodes("overrideDescription"))
                    descriptor.SetOverrideDescription(node.GetAttribute("language", ""), node.GetAttribute("text", ""));

            if (null != uidNode)
                descriptor.Uid          = new Guid(uidNode.Text.Trim());

            
            // Tags become an empty array, not null, when the node is absent.
            List<string> tags = new List<string>();
            if (null != tagsNode)
                foreach (IGraphSerializer tagNode in serializer.GetChildNode("tags").GetChildNodes("tag"))
                    tags.Add(tagNode.Text.Trim());

            descriptor.Tags = tags.ToArray();
            
            return descriptor;
        }

        ///<summary>Load the players descriptors from the given node.</summary>
        ///<param name="playersNode">The players node to load from.</param>
        ///<returns>List of Players descriptors for the Map.</returns>
        private static PlayerDescriptor[] LoadPlayers(IGraphSerializer playersNode)
        {
            List<PlayerDescriptor> players = new List<PlayerDescriptor>();


            // Two formats are accepted: plain text holding a player count, or explicit player
            // child nodes.
            if (playersNode.GetChildNodes("player").Count() <= 0)
            {
                // A count that does not parse gives no players rather than an error.
                int playerCount;
                //Only the number of players are given.
                if (!Int32.TryParse(playersNode.Text.Trim(), out playerCount))
                    return new PlayerDescriptor[0];
                // Example: text 3 yields teams 1, 2 and 3 with the first three factions in the
                // switch, the first player Local and the rest Computer; from the fifth player on
                // no faction is assigned.
                for (int i = 0; i < playerCount; ++i)
                {
                    PlayerDescriptor pd = new PlayerDescriptor();
                    pd.Team = i+1;
                    switch (i)
                    {
                        case 0:
                            pd.Faction = "telit";
                            break;
                        case 1:
                            pd.Faction = "yerla";
                            break;
                        case 2:
                            pd.Faction = "lumati";
                            break;
                        case 3:
                            pd.Faction = "residents";
                            break;
                    }
                    pd.PlayerType = (i==0)?PlayerType.Local:PlayerType.Computer;
                    players.Add(pd);
                }
            }
            else
            {
                // Explicit players read team, faction and type attributes plus ally child nodes; a
                // missing team reads as 0, in player and ally nodes alike.
                foreach (IGraphSerializer playerNode in playersNode.GetChildNodes("player"))
                {
                    if (null == playerNode)
                        continue;

                    PlayerDescriptor pDesc = new PlayerDescriptor();
                    pDesc.Team = playerNode.GetAttribute<int>("team", 0);
                    pDesc.Faction = playerNode.GetAttribute<string>("faction", null);
                    pDesc.PlayerType = (PlayerType) System.Enum.Parse(typeof(PlayerType), playerNode.GetAttribute<string>("type", null));

                    List<int> allies = new List<int>();

                    foreach (IGraphSerializer allyNode in playerNode.GetChildNodes("ally"))
                    {
                        if (null == allyNode)
                            continue;

                        allies.Add(allyNode.GetAttribute<int>("team", 0));
                    }

                    // AlliedTeams is always an array, empty when the player has no ally nodes.
                    pDesc.AlliedTeams = allies.ToArray();


                    players.Add(pDesc);
                }

            }
            return players.ToArray();
            
        }

        /// <summary>
        /// Builds the graph that MapDescriptorFromSerializer reads back; id and creator use the
        /// invariant culture, and uid, players, tags and overrideDescriptions nodes are always
        /// written.
        /// </summary>
        public IGraphSerializer MapDescriptorToSerializer(MapDescriptor subject)
        {
            IGraphSerializer descriptor = _resources.GetSerializer("battleworldsmapdescriptor");

            descriptor.CreateChildNode("id").Text = subject.MapId.ToString(CultureInfo.InvariantCulture);
            descriptor.CreateChildNode("creator").Text = subject.Creator.ToString(CultureInfo.InvariantCulture);
            if (null != subject.DisplayName    ) descriptor.CreateChildNode("displayName").Text    = subject.DisplayName;
            SavePlayers(descriptor.CreateChildNode("players"), subject.Players);
            descriptor.CreateChildNode("size").Text = subject.Size.ToString();
            if (null != subject.Description    ) descriptor.CreateChildNode("description").Text    = subject.Description;
            if (null != subject.PreviewImage   ) 
            {
                if (subject.PreviewImage.ToUpperInvariant().StartsWith("HTTP://"))
                {
                    descriptor.CreateChildNode("previewImage").Text = subject.PreviewImage;
                    descriptor.GetChildNode("previewImage").SetAttribute("src", "remote");
                }
                else
                {
                    descriptor.CreateChildNode("previewImage").Text = Path.GetFileName(subject.PreviewImage.ToUpperInvariant().StartsWith("FILE://") ? subject.PreviewImage.Substring(7) : subject.PreviewImage);
                    descriptor.GetChildNode("previewImage").SetAttribute("src", "local");
                }
            }
            descriptor.CreateChildNode("uid").Text = subject.Uid.ToString();

            IGraphSerializer tags = descriptor.CreateChildNode("tags");
            foreach (string tag in subject.Tags)
                tags.CreateChildNode("tag").Text = tag;

            IGraphSerializer overrideDescriptions = descriptor.CreateChildNode("overrideDescriptions");
            foreach (var language in subject.GetOverrideDescriptionsLanguages())
            {
                var serializer = overrideDescriptions.CreateChildNode("overrideDescription");
                serializer.SetAttribute("language", language);
                serializer.SetAttribute("text", subject.GetOverrideDescription(language));
            }

            return descriptor;
        }

        /// <summary>
        /// Writes one player node per descriptor, in the explicit format LoadPlayers reads; ally
        /// nodes appear only when AlliedTeams is non-null and non-empty.
        /// </summary>
        private void SavePlayers(IGraphSerializer playersNode, PlayerDescriptor[] playerDescriptors)
        {
            foreach (PlayerDescriptor playerDesc in playerDescriptors)
            {
                IGraphSerializer playerNode = playersNode.CreateChildNode("player");
                playerNode.SetAttribute("team", playerDesc.Team);
                playerNode.SetAttribute("faction", playerDesc.Faction);
                playerNode.SetAttribute("type", playerDesc.PlayerType);
                if (playerDesc.AlliedTeams != null && playerDesc.AlliedTeams.Any())
                    foreach (int allyTeam in playerDesc.AlliedTeams)
                       playerNode.CreateChildNode("ally").SetAttribute("team", allyTeam);
            }
        }

        /// <summary>
        /// A request whose uid is cached is served directly; otherwise a fetch starts only if none
        /// is in flight, so other uncached requests wait for later calls. Requests whose update()
        /// returns true are then dropped from the queue.
        /// </summary>
        internal void Update()
        {
            foreach (var mapDataRequest in _mapDataRequestQueue)
            {
                if(_mapDataCache.ContainsKey(mapDataRequest.Guid.ToString()))
                {
                    mapDataRequest.Data = _mapDataCache[mapDataRequest.Guid.ToString()];
                    Core.Utils.Logger.Log("Get MapData with id "+mapDataRequest.Guid, LogLevel.Log);
                }
                else if (_currentMapDataRequestGuid == Guid.Empty)
                {
                    // The service is asked by MapId, so the descriptor must already be known under
                    // this uid.
                    var map = GetMapByGuid(mapDataRequest.Guid);
                    if (map != null)
                    {
                        Core.Utils.Logger.Log("Get MapData with id " + map.MapId, LogLevel.Log);
                        _mapService.GetMapData(map.MapId);
                        _currentMapDataRequestGuid = mapDataRequest.Guid;
                    }
                    else
                        Core.Utils.Logger.Log("Map Descriptor not found", LogLevel.Log);
                }
            }
            _mapDataRequestQueue.RemoveAll(request => request.update());
        }

        /// <summary>
        /// Tokens are a 36-character uid string followed by a technical suffix; for example a uid
        /// followed by _description yields that map's description. Tokens without a parsable
        /// leading uid, unknown maps and unknown suffixes all return null.
        /// </summary>
        public string Translate(string token, string language, string fallbackLanguage)
        {
            Guid map;
            try
            {
                // Substring throws when the token is shorter than 36 characters, and that is
                // caught here as well.
                map =  new Guid(token.Substring(0, 36));
            }
            catch
            {
                return null;
            }

            if (!_mapDescriptorsByGuid.ContainsKey(map.ToString()))
                return null;

            string technicalToken = token.Substring(36);
            switch (technicalToken)
            {
                case "_description":
                    return GetDescription(map, language, fallbackLanguage);
            }
            return null;
        }

        /// <summary>
        /// Tries the override for the requested language, then for the fallback language, then the
        /// plain Description; Translate has already checked that the uid is present.
        /// </summary>
        private string GetDescription(Guid map, string language, string fallbackLanguage)
        {
            var mapDescriptor = _mapDescriptorsByGuid[map.ToString()];
            return mapDescriptor.GetOverrideDescription(language) ?? 
                   mapDescriptor.GetOverrideDescription(fallbackLanguage) ?? 
                   mapDescriptor.Description;
        }
    }
}
