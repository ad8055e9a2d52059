using System;
using GalsaNia.BW.Game.Core.Resources;

namespace GalsaNia.BW.Game.Core.News
{
    public class NewsManager
    {
        public void Load(IGraphSerializer newsNode) { throw new NotImplementedException(); }

        public void Save(IGraphSerializer newsNode) { throw new NotImplementedException(); }
    }
}
