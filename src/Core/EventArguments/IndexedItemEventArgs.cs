/*
 * Event arguments that pair a value, held by the base class, with an integer index.
 */
namespace GalsaNia.BW.Game.Core.EventArguments
{
    public class IndexedItemEventArgs<T> : ItemEventArgs<T>
    {
        private readonly int _index;

        /// <summary>
        /// The index is stored as given, with no range check, so negative values are kept too.
        /// </summary>
        public IndexedItemEventArgs(int index, T value) : base(value)
        {
            _index = index;
        }

        public int Index => _index;

    }
}
