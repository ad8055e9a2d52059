/*
 * Attribute that marks a class or interface, at most once per type, as a JSON array container, and
 * adds an AllowNullItems flag to the container attribute's settings.
 */
using System;

namespace Newtonsoft.Json
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface, AllowMultiple = false)]
    public sealed class JsonArrayAttribute : JsonContainerAttribute
    {
        /// <summary>
        /// Stays false unless it is set through the bool constructor or the property.
        /// </summary>
        private bool _allowNullItems;

        public bool AllowNullItems
        {
            get { return _allowNullItems; }
            set { _allowNullItems = value; }
        }

        public JsonArrayAttribute()
        {
        }

        public JsonArrayAttribute(bool allowNullItems)
        {
            _allowNullItems = allowNullItems;
        }

        /// <summary>
        /// Passes the id to the container base; AllowNullItems stays false.
        /// </summary>
        public JsonArrayAttribute(string id)
            : base(id)
        {
        }
    }
}
