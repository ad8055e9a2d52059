/*
 * Caches, for each attribute type T, the result of JsonTypeReflector.GetAttribute for each type or
 * member in a thread-safe store, so later lookups for the same provider reuse the stored result.
 */
using System;
using System.Reflection;
using Newtonsoft.Json.Utilities;

namespace Newtonsoft.Json.Serialization
{
	internal static class CachedAttributeGetter<T> where T : Attribute
	{
		private static readonly ThreadSafeStore<ICustomAttributeProvider, T> TypeAttributeCache = new ThreadSafeStore<ICustomAttributeProvider, T>(JsonTypeReflector.GetAttribute<T>);

		public static T GetAttribute(ICustomAttributeProvider type)
		{
			return TypeAttributeCache.Get(type);
		}
	}
}
