/*
 * Wraps the map-related remote methods: each public method fills one request from its arguments
 * and passes it, with the matching AsyncCall, to the inherited CallJsonRpc. The six AsyncCall
 * fields are readonly and set only in the constructor, each with its method name and the URL also
 * given to the base class. UpdateMap is the one method that transforms an argument before sending.
 */
using GalsaNia.BW.Game.Core.Model;
using GalsaNia.BW.Game.Core.Network;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.WebServices.DataTransfer;

namespace GalsaNia.BW.Game.Core.WebServices {
  public class MapService : BaseService {
    public readonly AsyncCall<UpdateMapResponse> updateMap;
    public readonly AsyncCall<GetMapDescriptorsResponse> getMapDescriptors;
    public readonly AsyncCall<GetMapRatingsResponse> getMapRatings;
    public readonly AsyncCall<SubmitMapRatingResponse> submitMapRating;
    public readonly AsyncCall<GetMapDataResponse> getMapData;
    public readonly AsyncCall<DeleteMapResponse> deleteMap;

    public MapService(JsonRpcMessageQueue queue, string url) : base(queue, url) {
      this.updateMap = new AsyncCall<UpdateMapResponse>("updateMap", url);
      this.getMapDescriptors = new AsyncCall<GetMapDescriptorsResponse>("getMapDescriptors", url);
      this.getMapData = new AsyncCall<GetMapDataResponse>("getMapData", url);
      this.deleteMap = new AsyncCall<DeleteMapResponse>("deleteMap", url);
      this.getMapRatings = new AsyncCall<GetMapRatingsResponse>("getMapRatings", url);
      this.submitMapRating = new AsyncCall<SubmitMapRatingResponse>("submitMapRating", url);
    }

    /// <summary>
    /// The serializer is not put into the request itself. ResourceManager.PackBase64 turns it into
    /// the value stored in mapData, while the descriptor is passed unchanged.
    /// </summary>
    public void UpdateMap(OnlineMapDescriptor mapDescriptor, IGraphSerializer mapData) {
      UpdateMapRequest request = new UpdateMapRequest {
        mapDescriptor = mapDescriptor,
        mapData = ResourceManager.PackBase64(mapData),
      };
      CallJsonRpc(this.updateMap, request);
    }

    public void GetMapDescriptors() {
      var request = new GetMapDescriptorsRequest();
      CallJsonRpc(this.getMapDescriptors, request);
    }

    public void GetMapData(int id) {
      var request = new GetMapDataRequest {
        id = id,
      };
      CallJsonRpc(this.getMapData, request);
    }

    public void DeleteMap(int id) {
      var request = new DeleteMapRequest {
        id = id,
      };
      CallJsonRpc(this.deleteMap, request);
    }

    public void GetMapRatings(int id) {
      var request = new GetMapRatingsRequest {
        id = id,
      };
      CallJsonRpc(this.getMapRatings, request);
    }

    /// <summary>
    /// The arguments come in the order id, comment, rating, revision. Rating and revision are both
    /// int, so swapping them at a call site would still compile and would send the wrong values.
    /// </summary>
    public void SubmitMapRating(int id, string comment, int rating, int revision) {
      var request = new SubmitMapRatingRequest {
        id = id,
        rating = rating,
        comment = comment,
        revision = revision,
      };
      CallJsonRpc(this.submitMapRating, request);
    }
  }
}
