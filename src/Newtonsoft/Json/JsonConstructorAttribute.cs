/*
 * Marker attribute with no data, allowed once on a constructor or property.
 */
using System;

namespace Newtonsoft.Json
{
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class JsonConstructorAttribute : Attribute
    {
        public JsonConstructorAttribute()
        {
        }
    }
}
