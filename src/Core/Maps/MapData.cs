using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.Maps {
   /// <summary>
   /// 地图数据
   /// </summary>
    public class MapData {
      /// <summary>
      /// 地图名称
      /// </summary>
      public string Name { get; set; }

      /// <summary>
      /// 地图文件名
      /// </summary>
      public string Filename { get; set; }

      /// <summary>
      /// 地图数据
      /// </summary>
      public IGraphSerializer Data { get; set; }
   }
}
