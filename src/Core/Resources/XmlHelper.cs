/*
 * Wraps one XmlElement as an IGraphSerializer for reading and writing attributes, text and child
 * elements. Navigation methods return new XmlHelper instances over nodes of the same XmlDocument,
 * so edits made through any of them land in one shared tree, and GetAsString serializes that whole
 * document. Attribute values are converted with the invariant culture; enums are written as
 * numbers and read back as numbers or names.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace GalsaNia.BW.Game.Core.Resources {
    public class XmlHelper : IGraphSerializer {
        private readonly XmlElement xml;
        private readonly XmlDocument doc;

        // ReSharper disable once RedundantAssignment
        public static bool compilerHintGiven = false;

        // ReSharper disable once UnusedMember.Global
        // ReSharper disable once UnusedMethodReturnValue.Global
        public static bool CompilerHints() {
            var doc = new XmlDocument();
            var xml = doc.CreateElement("temp");
            var xmlHelper = new XmlHelper(xml);
            xmlHelper.GetAttribute<SegmentDirection>("", SegmentDirection.North);
            xmlHelper.GetAttribute<Units.ActionType>("", Units.ActionType.Attack);
            xmlHelper.GetAttribute<AI.Squad.SquadMission>("", AI.Squad.SquadMission.DefendSquadPosition);
            xmlHelper.GetAttribute<uint>("");
            compilerHintGiven = !compilerHintGiven;
            return compilerHintGiven;
        }

        public XmlHelper(XmlElement xml) {
            this.xml = xml;
            // doc stays null for a null element, and both CreateChildNode and GetAsString use it.
            doc = xml != null ? xml.OwnerDocument : null;
        }

        public string Name {
            get { return xml.LocalName; }
        }

        public string Text {
            get { return xml.InnerText; }
            set { xml.InnerText = value; }
        }

        public IEnumerable<KeyValuePair<string, string>> GetAttributes() {
            foreach (XmlAttribute attribute in xml.Attributes) {
                yield return new KeyValuePair<string, string>(attribute.Name, attribute.Value);
            }
        }

        public bool HasAttribute(string attribute) {
            return xml.HasAttribute(attribute);
        }

        public string GetAttribute(string attribute, string defaultValue = "") {
            if (xml.HasAttribute(attribute)) return xml.Attributes[attribute].Value;
            return defaultValue;
        }

        public T GetAttribute<T>(string attribute, T defaultValue = default(T)) where T : IConvertible {
            if (xml.HasAttribute(attribute)) {
                // Enum text that parses as an int, such as "2", goes through Enum.ToObject; other
                // text, such as "North", is parsed by member name, and text matching neither makes
                // Enum.Parse throw.
                if (typeof (T).IsEnum) {
                    string val = xml.Attributes[attribute].Value;
                    int asInt;
                    bool isInt = int.TryParse(val, out asInt);
                    if (isInt) return (T) Enum.ToObject(typeof (T), asInt);
                    return (T) Enum.Parse(typeof (T), val);
                }
                // The invariant culture makes "1.5" read as 1.5 whatever the machine locale;
                // defaultValue is used only when the attribute is missing, not for unparsable
                // text.
                return (T) Convert.ChangeType(xml.Attributes[attribute].Value, typeof (T),
                                              CultureInfo.InvariantCulture);
            }
            return defaultValue;
        }

        public void SetAttribute(string attribute, string value) {
            xml.SetAttribute(attribute, value);
        }

        public void SetAttribute(string attribute, object value) {
            // value must not be null; enums are stored as their (int) value so that the numeric
            // branch of GetAttribute<T> reads them back.
            if (value.GetType().IsEnum) xml.SetAttribute(attribute, ((int) value).ToString());
            else xml.SetAttribute(attribute, Convert.ToString(value, CultureInfo.InvariantCulture));
        }

        public IGraphSerializer FindChildNode(string name, string attribute, string value) {
            // The pattern starts with //, so it searches the whole document rather than only this
            // element's subtree; name unit, attribute id and value 7 give //unit[@id='7'].
            return xml.SelectSingleNode(String.Format("//{0}[@{1}='{2}']", name, attribute, value)) is XmlElement
                       ? new XmlHelper((XmlElement) xml.SelectSingleNode(String.Format("//{0}[@{1}='{2}']", name,
                                                                                       attribute, value)))
                       : null;
        }

        public IGraphSerializer GetChildNode(string xpath) {
            var node = xml.SelectSingleNode(xpath) as XmlElement;
            return node == null ? null : new XmlHelper(node);
        }

        public IGraphSerializer GetChildNode(string xpath, int index) {
            // An index past the end of the match list makes the XmlNodeList indexer return null,
            // so null is returned.
            var node = xml.SelectNodes(xpath)[index] as XmlElement;
            return node != null ? new XmlHelper(node) : null;
        }

        public IEnumerable<IGraphSerializer> GetChildNodes(string xpath) {
            // Every selected node is cast to XmlElement, so the xpath must select elements only.
            foreach (XmlElement node in xml.SelectNodes(xpath)) {
                yield return new XmlHelper(node);
            }
        }

        public IEnumerable<IGraphSerializer> GetChildNodes() {
            // Text or comment children would fail the XmlElement cast, so this expects
            // element-only content.
            foreach (XmlElement node in xml.ChildNodes) {
                yield return new XmlHelper(node);
            }
        }

        public IGraphSerializer GetParent() {
            // At the root the parent is the XmlDocument, which is not an XmlElement, so the result
            // wraps null rather than being null.
            return new XmlHelper(xml.ParentNode as XmlElement);
        }

        public IGraphSerializer CreateChildNode(string nodeName)
        {
            var childNode = doc.CreateElement(nodeName);
            this.xml.AppendChild(childNode);
            return (new XmlHelper(childNode));
        }

        public string GetAsString(string lineEndings = null) {
            if (lineEndings == null) lineEndings = Environment.NewLine;
            var sb = new StringWriter();
            var settings = new XmlWriterSettings()
                               {
                                   NewLineChars = lineEndings,
                                   Indent = true,
                                   Encoding = Encoding.UTF8,
                                   OmitXmlDeclaration = true
                               };

            var xw = XmlWriter.Create(sb, settings);
            // The owning document is written, not only this element, indented and without an XML
            // declaration.
            doc.WriteTo(xw);
            xw.Flush();
            xw.Close();
            
            return sb.ToString();
        }

        public void RemoveChildNode(IGraphSerializer serializer) {
            if (!(serializer is XmlHelper)) return;
            var helper = (XmlHelper) serializer;
            // Only a direct child of this element is removed; anything else, or a serializer of
            // another type, is ignored.
            if (!xml.ChildNodes.Cast<XmlNode>().Contains(helper.xml)) return;
            xml.RemoveChild(helper.xml);
        }

        public string OuterXml() {
            return xml.OuterXml;
        }

        public string InnerXml() {
            return xml.InnerXml;
        }
    }
}
