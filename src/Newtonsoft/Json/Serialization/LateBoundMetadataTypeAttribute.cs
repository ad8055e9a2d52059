/*
 * Wraps an attribute object whose type is unknown at compile time and reads its MetadataClassType
 * property through reflection.
 */
using System;
using System.Reflection;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Serialization
{
  internal class LateBoundMetadataTypeAttribute : IMetadataTypeAttribute
  {
    private static PropertyInfo _metadataClassTypeProperty;
    private readonly object _attribute;

    public LateBoundMetadataTypeAttribute(object attribute)
    {
      _attribute = attribute;
    }

    public Type MetadataClassType
    {
      get
      {
        // The PropertyInfo comes from the first wrapped attribute's type and is cached in a static
        // field that every later instance reuses.
        if (_metadataClassTypeProperty == null)
          _metadataClassTypeProperty = _attribute.GetType().GetProperty("MetadataClassType");

        return (Type)ReflectionUtils.GetMemberValue(_metadataClassTypeProperty, _attribute);
      }
    }
  }
}
