/*
 * Event argument that carries a single value of any type, set once at construction.
 */
using System;

namespace GalsaNia.BW.Game.Core.EventArguments
{
    public class ItemEventArgs<T> : EventArgs
    {
        private readonly T _value;

        public ItemEventArgs(T value)
        {
            _value = value;
        }

        public T Value
        {
            get { return _value; }
        }
    }
}
