/*
 * Loads and memoizes every asset of type T listed in an XML manifest under a Resources path.
 * Entries are keyed by path plus type name, so one folder is cached separately for each requested
 * type. Each child entry of the manifest is turned into a Resources path and loaded, and entries
 * that do not load as T are logged and skipped.
 */
using System.Collections.Generic;
using GalsaNia.BW.Game.Core.Resources;
using UnityEngine;

namespace GalsaNia.BW.Game.Unity.ScriptableObjects {
    public class ResourceCache {
        private static IDictionary<string, System.Collections.IList> _cache = new Dictionary<string, System.Collections.IList>();

        public static IList<T> Get<T>(string path) where T : Object {
            string instanceKey = path + typeof (T);
            if (!_cache.ContainsKey (instanceKey)) {
                Object manifestLocation = UnityEngine.Resources.Load (path + "/manifest");
                // A missing manifest returns null without caching, so later calls try to load it
                // again.
                if (manifestLocation == null) {
                    Debug.LogWarning ("Could not find " + path + "/manifest");
                    return null;
                }
                string manifest = manifestLocation.ToString ();
                var manifestDocument = new System.Xml.XmlDocument();
                manifestDocument.XmlResolver = null;
                manifestDocument.LoadXml(manifest);
                var manifestHelper = new XmlHelper(manifestDocument["Manifest"]);
                var resources = new List<T>();

                foreach (var elem in manifestHelper.GetChildNodes()) {
                    string resourcePath = elem.Text.Replace ("%streamingAssetsLocation%\\", "");

                    // cut ending
                    int lastIndexOfPoint = resourcePath.LastIndexOf ('.');
                    resourcePath = resourcePath.Substring (0, lastIndexOfPoint);

                    Debug.Log("Resources.Load(" + path + "/" + resourcePath + ")");
                    Object resource = UnityEngine.Resources.Load (path + "/" + resourcePath);
                    T tResource = resource as T;
                    if (tResource != null) {
                        resources.Add (tResource);
                    }else{
                        Debug.Log("Resources.Load(" + path + "/" + resourcePath + ") returned null");
                    }
                }
                // An empty list is still cached when nothing matched, so the manifest is never
                // read twice for the same key.
                _cache [instanceKey] = resources;
            }

            return _cache [instanceKey] as IList<T>;
        }
    }
}
