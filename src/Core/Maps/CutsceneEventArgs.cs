/*
 * Event data that carries a cutscene's name to its handlers.
 */
using System;

namespace GalsaNia.BW.Game.Core.Maps
{
    public class CutsceneEventArgs : System.EventArgs
    {
        public string CutsceneName { get; set; }
    }
}
