/*
 * Wraps a single protocol-data string so it can travel with an event.
 */
using System;

namespace GalsaNia.BW.Game.Core.Network
{
    /// <summary>
    /// 自定义事件参数
    /// </summary>
    class DataEventArgs : EventArgs
    {
        /// <summary>
        /// Stays null until Data is assigned, since no constructor sets it.
        /// </summary>
        private string data;
        /// <summary>
        /// 返回的协议数据
        /// </summary>
        public string Data
        { 
            get { return data; }
            set { data = value; }
        }  
    }
}
