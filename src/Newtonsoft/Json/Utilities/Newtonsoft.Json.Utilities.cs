/*
 * Provides small helpers: a collection of enum values looked up by their name, a base holding the
 * object a dynamic wrapper forwards to, and a cache mapping an interface and concrete type pair to
 * a wrapper type.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Dynamic;
using System.Runtime.CompilerServices;

namespace Newtonsoft.Json.Utilities
{
	internal class EnumValues<T> : KeyedCollection<string, EnumValue<T>>
		where T : struct
	{
		/// <summary>
		/// KeyedCollection indexes items by this name, so adding two values with the same name
		/// throws.
		/// </summary>
		protected override string GetKeyForItem(EnumValue<T> item)
		{
			return item.Name;
		}
	}
}

namespace Newtonsoft.Json.Utilities
{
	internal class DynamicWrapperBase
	{
		protected internal object UnderlyingObject;
	}
}

namespace Newtonsoft.Json.Utilities
{
	internal class WrapperDictionary
	{
		/// <summary>
		/// Only short type names are used, so identically named types from different namespaces
		/// share a key.
		/// </summary>
		private static string GenerateKey(Type interfaceType, Type realObjectType)
		{
			return interfaceType.Name + "_" + realObjectType.Name;
		}

		public Type GetType(Type interfaceType, Type realObjectType)
		{
			var key = GenerateKey(interfaceType, realObjectType);
			// Returns null when no wrapper type has been registered for the pair.
			if (_wrapperTypes.ContainsKey(key)) return _wrapperTypes[key];
			return null;
		}

		public void SetType(Type interfaceType, Type realObjectType, Type wrapperType)
		{
			var key = GenerateKey(interfaceType, realObjectType);
			// Registering the same pair again replaces the earlier wrapper type.
			if (_wrapperTypes.ContainsKey(key)) _wrapperTypes[key] = wrapperType;
			else _wrapperTypes.Add(key, wrapperType);
		}

		private readonly Dictionary<string, Type> _wrapperTypes = new Dictionary<string, Type>();
	}
}
