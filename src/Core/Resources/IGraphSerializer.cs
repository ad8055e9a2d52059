using System;
using System.Collections.Generic;

namespace GalsaNia.BW.Game.Core.Resources
{
    /// <summary>
    /// Tree-shaped reader and writer over an XML document; every call works on the current node.
    /// </summary>
    public interface IGraphSerializer
    {
        /// <summary>
        /// Returns the node name of the current element.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Returns the text value of the current element / node. If this node doesn't have 
        /// a text value (NodeValue) the result is an empty string (C#Standard, not .NET).
        /// </summary>
        string Text { get; set; }

        /// <summary>
        /// Tells a missing attribute apart from one that merely equals the default passed to
        /// GetAttribute.
        /// </summary>
        bool HasAttribute(string attribute);

        string GetAttribute(string attribute, string defaultValue = "");

        /// <summary>
        /// T is limited to IConvertible so the attribute text can be converted.
        /// </summary>
        T GetAttribute<T>(string attribute, T defaultValue = default(T)) where T : IConvertible;

        void SetAttribute(string attribute, string value);

        void SetAttribute(string attribute, object value);

        /// <summary>
        /// Find child-node
        /// </summary>
        /// <param name="name">node name</param>
        /// <param name="attribute">attribute name</param>
        /// <param name="value">attribute value</param>
        IGraphSerializer FindChildNode(string name, string attribute, string value);

        /// <summary>
        /// Takes an XPath expression. The indexed overload picks one of several matches.
        /// </summary>
        IGraphSerializer GetChildNode(string xpath);

        IGraphSerializer GetChildNode(string xpath, int index);

        IEnumerable<IGraphSerializer> GetChildNodes(string xpath);

        IGraphSerializer GetParent();

        IGraphSerializer CreateChildNode(string nodeName);

        /// <summary>
        /// Returns the InnerXml or InnerHtml of the current node for serialization.
        /// Only depends on the 'Input'-Element of this Class.
        /// </summary>
        /// <param name="lineEndings">String in der alle Zeilenumbrüche beinhaltet sein sollen (default: "\n"; alternativ vllt noch: "\r\n").</param>
        /// <returns>Ein in einen String serialisierte Knoten im Baum (inklusive Tab-Einrückung).</returns>
        string GetAsString(string lineEndings = null);

        /// <summary>
        /// Expects a child node obtained from this serializer.
        /// </summary>
        void RemoveChildNode(IGraphSerializer serializer);
    }
}
