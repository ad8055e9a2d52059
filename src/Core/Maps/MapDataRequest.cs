/*
 * Tracks a pending map load by Guid: once Data is assigned, polling update passes it to the stored
 * callback and returns true.
 */
using System;

namespace GalsaNia.BW.Game.Core.Maps {
    public class MapDataRequest {
        private MapDataLoadedDelegate OnLoaded;
        public Guid Guid { get; private set; }
        public MapData Data { get; set; }
        public MapDataRequest(Guid guid, MapDataLoadedDelegate onLoaded) {
            OnLoaded = onLoaded;
            Guid = guid;
        }
        /// <summary>
        /// Every call with Data set invokes the callback again, so callers should stop polling
        /// after true.
        /// </summary>
        public bool update() {
            if (Data != null) {
                OnLoaded(Data);
                return true;
            }
            return false;
        }
        public delegate void MapDataLoadedDelegate(MapData mapData);
    }
}
