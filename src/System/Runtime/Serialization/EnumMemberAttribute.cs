/*
 * Attribute for enum fields that carries an optional string Value. It allows one per field and is
 * not inherited.
 */
using System;

namespace System.Runtime.Serialization
{
    [AttributeUsage(AttributeTargets.Field, Inherited = false, AllowMultiple = false)]
    public sealed class EnumMemberAttribute : Attribute
    {
        private string value;

        public EnumMemberAttribute()
        {
        }
        public string Value
        {
            get { return value; }
            set { this.value = value; }
        }
    }
}
