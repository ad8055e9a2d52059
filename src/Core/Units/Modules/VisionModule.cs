using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Units.Modules
{
    public class VisionModule : Module
    {
        public VisionModule(Properties.PropertySet properties) { throw new NotImplementedException(); }
    }
}
