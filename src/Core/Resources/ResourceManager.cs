/*
 * Loads game data files through subclass-supplied I/O and turns XML text into IGraphSerializer
 * trees wrapped by XmlHelper. The shared code parses XML, hands each child of a manifest root to
 * the loader registered for that element name, and reads File and Folder paths out of a Manifest
 * document. Loaders must be registered through AddManifestLoader before LoadManifestXml runs, or
 * their elements are skipped. PackBase64 and UnpackBase64 form a round trip: serializer text,
 * LZMA-compressed behind a 5-byte property header and an 8-byte length, then Base64.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Text;
using GalsaNia.BW.Game.Core.Resources;
using GalsaNia.BW.Game.Core.Utils;
using UnityEngine;
using SevenZip.Compression.LZMA;
using System;

namespace GalsaNia.BW.Game.Core.Resources
{
    public abstract class ResourceManager
    {
        /// <summary>
        /// Receives the loaded bytes; the shown subclass passes null when the name is empty or the
        /// load fails.
        /// </summary>
        public delegate void OnResourceLoaded(byte[] bytes);

        /// <summary>
        /// Keyed by XML element name; registering the same name again replaces the earlier loader.
        /// </summary>
        private Dictionary<string, IManifestLoader> manifestLoaders = new Dictionary<string, IManifestLoader>();

        protected ResourceManager()
        {
        }

        public abstract void LoadAsync(MonoBehaviour behaviour, string filename, OnResourceLoaded onResourceLoaded);

        public abstract byte[] GetFileBytes(string filename);

        public abstract string GetFileContents(string filename);

        public abstract void WriteFileContents(string filename, string data);

        public void AddManifestLoader(string elementName, IManifestLoader loader)
        {
            manifestLoaders[elementName] = loader;
        }

        /// <summary>
        /// Only children whose element name has a registered loader are dispatched, in the order
        /// GetChildNodes returns them; other children are ignored and the node passed in is not
        /// given to any loader.
        /// </summary>
        public void LoadManifestXml(IGraphSerializer battleworldsdata)
        {
            foreach (IGraphSerializer child in battleworldsdata.GetChildNodes("*"))
            {
                string name = child.Name;
                if (manifestLoaders.ContainsKey(name))
                {
                    manifestLoaders[name].LoadManifest(child);
                }
            }
        }

        /// <summary>
        /// The text must have a top-level battleworldsdata element; otherwise the XmlDocument
        /// indexer yields null and that null is what gets wrapped.
        /// </summary>
        public void LoadManifestXml(string xmlData)
        {
            this.LoadManifestXml( this.GetDataAsSerializer(xmlData, "battleworldsdata") );
        }

        /// <summary>
        /// Builds a fresh document whose only element is the named root, for writing new data; it
        /// matches the static CreateSerializer(string).
        /// </summary>
        public IGraphSerializer GetSerializer(string rootnodename)
        {
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement(rootnodename);

            xml.AppendChild(root);
            return new XmlHelper(root);
        }

        /// <summary>
        /// Returns null when the contents are null or empty; the shown subclass returns "" on a
        /// failed read, which this check turns into null.
        /// </summary>
        public IGraphSerializer GetFileAsSerializer(string filename, string rootnodename)
        {
            string fileContents = GetFileContents(filename);
            if (fileContents != null && fileContents.Length > 0)
                return GetDataAsSerializer(fileContents, rootnodename);

            return null;
        }

        public IGraphSerializer GetDataAsSerializer(string data, string rootnodename)
        {
            return GetSerializerFromXml(data, rootnodename);
        }

        /// <summary>
        /// xml[rootnodename] selects the top-level element by name; malformed text makes LoadXml
        /// throw XmlException.
        /// </summary>
        public IGraphSerializer GetSerializerFromXml(string data, string rootnodename)
        {
            XmlDocument xml = new XmlDocument();
            if (data.Length >= 0)
                xml.LoadXml(data);

            return new XmlHelper(xml[rootnodename]);
        }

        public static IGraphSerializer CreateSerializer(string data, string rootnodename)
        {
            XmlDocument xml = new XmlDocument();
            xml.LoadXml(data);

            return new XmlHelper(xml[rootnodename]);
        }

        public static IGraphSerializer CreateSerializer(string rootnodename)
        {
            XmlDocument xml = new XmlDocument();
            XmlElement root = xml.CreateElement(rootnodename);

            xml.AppendChild(root);
            return new XmlHelper(root);
        }

        /// <summary>
        /// The node's text, with CRLF line breaks, is encoded as UTF-8 and LZMA-compressed. The
        /// output holds the coder properties, then the uncompressed byte length as 8 bytes from
        /// BitConverter in host byte order, then the compressed stream, all Base64-encoded.
        /// </summary>
        public static string PackBase64(IGraphSerializer dataNode)
        {
            MemoryStream msIn = new MemoryStream();
            StreamWriter writer = new StreamWriter( msIn, Encoding.UTF8 );
            writer.Write(dataNode.GetAsString("\r\n"));
            writer.Flush();
            // Rewind so the encoder reads the text from its start rather than from the end where
            // the writer left off.
            msIn.Seek(0, SeekOrigin.Begin);

            MemoryStream msOut = new MemoryStream();
            SevenZip.Compression.LZMA.Encoder encoder = new SevenZip.Compression.LZMA.Encoder();
            encoder.WriteCoderProperties(msOut);
            // UnpackBase64 reads this length back to know how many bytes to decode.
            msOut.Write(System.BitConverter.GetBytes(msIn.Length), 0, 8);
            encoder.Code(msIn, msOut, msIn.Length, -1, null);
            msOut.Flush();

            return Convert.ToBase64String(msOut.ToArray());
        }

        /// <summary>
        /// Reverses PackBase64: it reads the 5 property bytes and the 8-byte original length,
        /// decodes exactly that many bytes, then parses the UTF-8 text under the given root name.
        /// </summary>
        public static IGraphSerializer UnpackBase64(string data, string rootNode = "battleworldsdata")
        {
            var bytes = Convert.FromBase64String(data);

            MemoryStream msIn = new MemoryStream(bytes);
            MemoryStream msOut = new MemoryStream();

            byte[] propertyBytes = new byte[5];
            msIn.Read(propertyBytes, 0, 5);

            // decompression
            var sizeBytes = new byte[8];
            msIn.Read(sizeBytes, 0, 8);
            var size = BitConverter.ToInt64(sizeBytes, 0);

            SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();
            decoder.SetDecoderProperties(propertyBytes);
            // The size from the header bounds the output; msIn.Length passes the whole buffer as
            // the input limit even though 13 header bytes were already read.
            decoder.Code(msIn, msOut, msIn.Length, size, null);
            msOut.Flush();

            msOut.Seek(0, SeekOrigin.Begin);
            StreamReader reader = new StreamReader(msOut, Encoding.UTF8);
            var xml = reader.ReadToEnd();
            Logger.Log(xml);
            return CreateSerializer(xml, rootNode);
        }

        /// <summary>
        /// In each File element, %streamingAssetsLocation% is replaced by the given base path and
        /// backslashes become forward slashes. The filter is compared exactly against
        /// Path.GetExtension, dot included: with ".xml", "a/b.xml" is kept but "a/b.XML" and "a/b"
        /// are dropped, while ".*" keeps every path.
        /// </summary>
        public string[] GetFilePathsFromManifest(string streamingAssetPath, string manifestFilename, string fileExtensionFilter = ".*")
        {
            string manifestString = GetFileContents(manifestFilename);
            // An empty manifest string makes LoadXml throw, since there is no root element.
            IGraphSerializer manifest = CreateSerializer(manifestString, "Manifest");
            List<string> result = new List<string>();

            foreach (IGraphSerializer file in manifest.GetChildNodes("File"))
            {
                string path = file.Text.Replace("%streamingAssetsLocation%", streamingAssetPath);
                path = path.Replace("\\", "/");
                if (fileExtensionFilter == ".*" || fileExtensionFilter == System.IO.Path.GetExtension(path))
                {
                    result.Add(path);
                }
            }

            Logger.Log("Found " + result.Count + " files for file filter " + fileExtensionFilter);

            return result.ToArray();
        }

        /// <summary>
        /// Uses the same path rewriting as GetFilePathsFromManifest, over Folder elements and with
        /// no extension filter.
        /// </summary>
        public string[] GetFolderPathsFromManifest(string streamingAssetPath, string manifestFilename)
        {
            string manifestString = GetFileContents(manifestFilename);
            IGraphSerializer manifest = CreateSerializer(manifestString, "Manifest");
            List<string> result = new List<string>();

            foreach (IGraphSerializer folder in manifest.GetChildNodes("Folder"))
            {
                string path = folder.Text.Replace("%streamingAssetsLocation%", streamingAssetPath);
                path = path.Replace("\\", "/");
                result.Add(path);
            }

            return result.ToArray();
        }
    }
}
