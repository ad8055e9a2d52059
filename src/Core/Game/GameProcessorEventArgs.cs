/*
 * Event data carrying the Player an event concerns plus an IsAfterLoad flag, both set by the
 * constructor and changeable afterwards through public setters.
 */
using System;

namespace GalsaNia.BW.Game.Core.Game
{
    public class GameProcessorEventArgs : EventArgs
    {
        private Player _player;
        public Player Player
        {
            get { return _player; }
            set { _player = value; }
        }

        private bool _isAfterLoad;
        public bool IsAfterLoad
        {
            get { return _isAfterLoad; }
            set { _isAfterLoad = value; }
        }

        public GameProcessorEventArgs(Player player, bool isAfterLoad)
        {
            Player = player;
            IsAfterLoad = isAfterLoad;
        }
    }
}
