/*
 * Implements the graph serializer interface in part, over a LitJson JsonData value whose keys
 * serve as attribute names. Only the attribute getters and the string setter touch _data. The
 * getters ask HasAttribute first and fall back to the caller's default when it reports the key
 * absent. Most navigation, child-node and text members throw NotImplementedException, and the
 * object-valued setter has an empty body.
 */
using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using GalsaNia.BW.Game.Core.Resources;
using LitJson;

namespace GalsaNia.BW.Game.Core.Resources
{
    public class JsonHelper : IGraphSerializer
    {
        /// <summary>
        /// JSON object holding the attributes, with each key an attribute name and each value read
        /// back as a string.
        /// </summary>
        private JsonData _data;

        public string Name
        {
            get { throw new NotImplementedException(); }
        }

        public string Text
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool HasAttribute(string attribute)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns defaultValue when the attribute is absent, and otherwise casts the stored
        /// JsonData to string.
        /// </summary>
        public string GetAttribute(string attribute, string defaultValue = "")
        {
            if (!HasAttribute(attribute))
                return defaultValue;
            return (string)_data[attribute];
        }

        /// <summary>
        /// Converts the stored string to T. Enums accept either a numeric string or a member name,
        /// and every other type goes through Convert.ChangeType.
        /// </summary>
        public T GetAttribute<T>(string attribute, T defaultValue = default(T)) where T : IConvertible
        {
            if (HasAttribute(attribute))
            {
                Type enumType = typeof(T);
                if(enumType.IsEnum)
                {
                    string text = (string)_data[attribute];
                    int intValue;
                    // A numeric string goes through Enum.ToObject even when no member has that
                    // value, so "7" on an enum with three members yields the undefined value 7.
                    if (int.TryParse(text, out intValue))
                        return (T)Enum.ToObject(typeof(T), intValue);
                    // Enum.Parse here is case-sensitive and throws ArgumentException for a name
                    // that is not a member.
                    return (T)Enum.Parse(typeof(T), text);
                }
                return (T)Convert.ChangeType(((string)_data[attribute]), typeof(T));
            }
            return defaultValue;
        }

        public void SetAttribute(string attribute, string value)
        {
            // Stores the string under the key, replacing any value already there.
            _data[attribute] = value;
        }

        public void SetAttribute(string attribute, object value)
        {
        }

        public IGraphSerializer FindChildNode(string name, string attribute, string value)
        {
            throw new NotImplementedException();
        }

        public IGraphSerializer GetChildNode(string xpath)
        {
            throw new NotImplementedException();
        }

        public IGraphSerializer GetChildNode(string xpath, int index)
        {
            throw new NotImplementedException();
        }

        [JetBrains.Annotations.NotNull, ItemNotNull]
        public IEnumerable<IGraphSerializer> GetChildNodes(string xpath)
        {
            throw new NotImplementedException();
        }

        public IGraphSerializer GetParent()
        {
            throw new NotImplementedException();
        }

        public IGraphSerializer CreateChildNode(string nodeName)
        {
            throw new NotImplementedException();
        }

        [JetBrains.Annotations.NotNull]
        public string GetAsString(string lineEndings = null)
        {
            throw new NotImplementedException();
        }

        public void RemoveChildNode(IGraphSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }

}
