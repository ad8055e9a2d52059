/*
 * Holds an ordered list of loaders for one item type and tries them in insertion order to read or
 * write an item through a graph serializer. Save writes an IsNull attribute before any loader
 * runs, and Load reads it first, so a null item round-trips without involving a loader. On load
 * the first loader returning a non-null item wins, and on save the first returning true wins, so
 * the order of AddLoader calls sets precedence.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace GalsaNia.BW.Game.Core.Resources.Serialization
{
    public class LoaderCollection<T>:IEnumerable<ILoader<T>>
    {
        private readonly LinkedList<ILoader<T>> _loaders;

        public LoaderCollection()
        {
            _loaders = new LinkedList<ILoader<T>>();
        }

        public T Load(IGraphSerializer itemSerializer)
        {
            try
            {
                bool isNull = itemSerializer.GetAttribute<bool>("IsNull", false);
                T item = default(T);
                if (!isNull)
                {
                    foreach (var loader in _loaders)
                    {
                        item = loader.Load(itemSerializer);
                        // If every loader returns null, the item stays null and is returned
                        // without error.
                        if (item != null) break;
                    }
                }
                return item;
            }
            catch (InvalidOperationException)
            {
                // An InvalidOperationException raised while loading is replaced by a general
                // exception whose message includes the serializer's text.
                throw new Exception(string.Format("No loader found for {0}{1}", Environment.NewLine, itemSerializer.ToString()));
            }
        }


        public void Save(T item, IGraphSerializer itemSerializer)
        {
          
            bool isnull = item == null;
            itemSerializer.SetAttribute("IsNull", isnull);
            if (!isnull)
            {
                // Any stops at the first loader whose Save returns true, so later loaders never
                // write to the node.
                bool sucessful = _loaders.Any(each => each.Save(item, itemSerializer));
                if (!sucessful)
                    throw new Exception("No loader found for " + item.GetType());
            }
        }
      
        public IEnumerable<string> LoaderNames
        {
            get { return _loaders.Select(each => each.Name); }

        }

        public T CreateNew(string name)
        {

            // First throws when no loader has this name.
            return _loaders.First(each => each.Name == name).CreateNew();
        }


        public void AddLoader(ILoader<T> loader)
        {
            _loaders.AddLast(loader);
        }

        #region IEnumerable<ILoader<T>> Members

        public IEnumerator<ILoader<T>> GetEnumerator()
        {
            return _loaders.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion
    }
}
