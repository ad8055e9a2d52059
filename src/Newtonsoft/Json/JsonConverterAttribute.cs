/*
 * Attribute naming a JsonConverter type for a class, struct, enum, interface, parameter, field or
 * property, with at most one per target. The constructor rejects null. CreateJsonConverterInstance
 * builds the converter through Activator.CreateInstance with no arguments.
 */
using System;
using System.Globalization;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Interface | AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property, AllowMultiple = false)]
    public sealed class JsonConverterAttribute : Attribute
    {
        private readonly Type _converterType;

        public Type ConverterType
        {
            get { return _converterType; }
        }

        public JsonConverterAttribute(Type converterType)
        {
            if (converterType == null)
                throw new ArgumentNullException("converterType");

            _converterType = converterType;
        }

        internal static JsonConverter CreateJsonConverterInstance(Type converterType)
        {
            try
            {
                return (JsonConverter)Activator.CreateInstance(converterType);
            }
            catch (Exception ex)
            {
                // Any creation failure, including a type that cannot be cast to JsonConverter, is
                // rethrown as a plain Exception naming the type, with the original kept as
                // InnerException.
                throw new Exception("Error creating {0}".FormatWith(CultureInfo.InvariantCulture, converterType), ex);
            }
        }
    }
}
