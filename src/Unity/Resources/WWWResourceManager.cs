/*
 * Implements resource loading over Unity's WWW class, so filenames are URLs or local paths turned
 * into URIs. Asynchronous loads run as coroutines on a caller-supplied MonoBehaviour. Through
 * _loadingResources they share one in-flight WWW per filename, so concurrent requests for the same
 * name wait on the same download. Synchronous reads block until the request finishes, and text
 * reads decode UTF-8 and trim the result.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GalsaNia.BW.Game.Core.Resources;
using UnityEngine;
using System.Collections;

namespace GalsaNia.BW.Game.Unity.Resources
{
    public class WWWResourceManager : ResourceManager
    {
        /// <summary>
        /// Keyed by the filename exactly as passed in, before slash conversion; an entry lives from
        /// the first request until that coroutine has run its callback.
        /// </summary>
        private IDictionary<string, WWW> _loadingResources = new Dictionary<string, WWW>();

        public override void LoadAsync(MonoBehaviour behaviour, string filename, OnResourceLoaded onResourceLoaded)
        {
            // A null or empty name calls back at once with null and starts no coroutine.
            if(string.IsNullOrEmpty(filename)) {
                if(onResourceLoaded != null)
                {
                    onResourceLoaded(null);
                }
                return;
            }
            behaviour.StartCoroutine(loadAsync(filename, onResourceLoaded));
        }

        private IEnumerator loadAsync(string filename, OnResourceLoaded onResourceLoaded)
        {
            if(_loadingResources.ContainsKey(filename))
            {
                var www = _loadingResources[filename];
                yield return www;

                if(onResourceLoaded != null)
                {
                    onResourceLoaded(string.IsNullOrEmpty(www.error) ? www.bytes : null);
                }
            }
            else
            {
                var uri = filename.Replace("\\", "/");
                var www = new WWW(uri);
                // Registered before yielding so that requests arriving during the download join
                // it.
                _loadingResources.Add(filename, www);
                yield return www;

                if(!string.IsNullOrEmpty(www.error))
                {
                    Debug.LogWarning(www.error);
                }

                if(onResourceLoaded != null)
                {
                    if(string.IsNullOrEmpty(www.error))
                    {
                        onResourceLoaded(www.bytes);
                    } else
                    {
                        onResourceLoaded(null);
                    }
                }

                if(_loadingResources.ContainsKey(filename))
                {
                    _loadingResources.Remove(filename);
                }
            }
        }

        /// <summary>
        /// The name must form an absolute URI, since the Uri constructor throws UriFormatException
        /// otherwise, and that exception is not caught here. A WWW error becomes a logged
        /// FileNotFoundException and a null return.
        /// </summary>
        public override byte[] GetFileBytes(string filename)
        {
            Uri file = new Uri(filename.Replace("\\", "/"));
            var uri = file.AbsoluteUri;
            Debug.Log("Loading: " + file);
            try
            {
                WWW www = new WWW(uri);

                float lastLog = Time.timeSinceLevelLoad;
                // Spins on the calling thread until the request completes, logging progress at
                // most once every 5 seconds of level time.
                while (!www.isDone)
                {
                    if (Time.timeSinceLevelLoad - lastLog > 5)
                    {
                        lastLog = Time.timeSinceLevelLoad;
                        Debug.Log("done: " + www.isDone + ", progress: " + www.progress);
                    }
                }
                Debug.Log("error: " + www.error + ", size: " + www.size);
                if (www.error != null)
                    throw new FileNotFoundException(www.error, uri);

                Debug.Log("Finished loading " + filename);
                return www.bytes;
            }
            catch (FileNotFoundException e)
            {
                Debug.LogError("Could not find " + e.FileName + ".");
            }
            return null;
        }

        public override string GetFileContents(string filename)
        {
            byte[] fileBytes = GetFileBytes(filename);

            if (fileBytes != null)
            {
                // A failed read yields "" rather than null, so callers test the length.
                return Encoding.UTF8.GetString(fileBytes).Trim();
            }
            return "";
        }

        public override void WriteFileContents(string filename, string data)
        {
            Debug.LogError("WriteFileContents not implemented for WWWResourceManager");
        }
    }
}
