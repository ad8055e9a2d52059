/*
 * Pools effect GameObjects by name: one static instance keeps, for each name, a queue of inactive
 * objects. Get reuses a queued object or instantiates the prefab of the FXTemplate with that name,
 * which is loaded lazily from the "FX" resources folder. New objects are named after their key so
 * that Release can file them back under go.name. The spawn methods take an object, set its child
 * AudioSources to the combat sound volume, place it and can schedule a timed release through a
 * coroutine on the pool. Init, or Awake of a FXPool already in a scene, must run before any static
 * call, since all of them dereference the instance.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using GalsaNia.BW.Game.Unity.Components.Projectiles;
using GalsaNia.BW.Game.Unity.Utils;
using GalsaNia.BW.Game.Core;

namespace GalsaNia.BW.Game.Unity.Components
{
    class FXPool : MonoBehaviour
    {
        /// <summary>
        /// Keyed by object name; every queued object has been deactivated by Release.
        /// </summary>
        public Dictionary<string, Queue<GameObject>> UnusedFX { get; set; }
        /// <summary>
        /// Stays null until the first template lookup.
        /// </summary>
        public Dictionary<string, FXTemplate> FXTemplates { get; set; }

        private static FXPool instance = null;

        static public Transform Transform { get { return instance.gameObject.transform; } }

        private void Awake()
        {
            // The FXPool that wakes last becomes the one the static calls use.
            instance = this;
            UnusedFX = new Dictionary<string, Queue<GameObject>>();
        }

        /// <summary>
        /// AddComponent runs Awake, so UnusedFX exists and the instance is set before Init returns.
        /// </summary>
        static public void Init()
        {
            if (null == instance)
            {
                instance = new GameObject
                {
                    transform =
                    {
                        localPosition = new Vector3(0, 0, 0)
                    },
                    name = "FXPool"
                }.AddComponent<FXPool>();
            }
        }

        static private GameObject Get(string FXPrefabName)
        {
            if (!instance.UnusedFX.ContainsKey(FXPrefabName))
            {
                instance.UnusedFX.Add(FXPrefabName, new Queue<GameObject>());
            }

            Queue<GameObject> queue = instance.UnusedFX[FXPrefabName];
            if (queue.Count > 0)
            {
                GameObject go = instance.UnusedFX[FXPrefabName].Dequeue();
                go.SetActive( true );
                return go;
            }
            else
            {
                // New objects go under the pool's transform. An unknown name throws
                // KeyNotFoundException from GetFXTemplateByName.
                GameObject go = (GameObject)Instantiate(instance.GetFXTemplateByName(FXPrefabName).Prefab);
                go.transform.parent = instance.transform;
                go.name = FXPrefabName;
                return go;
            }
        }

        /// <summary>
        /// Files the object under its current name, so an object renamed after Get lands in another
        /// queue. Releasing the same object twice enqueues it twice.
        /// </summary>
        static public void Release( GameObject go )
        {
            if (null == go)
            {
                Debug.LogWarning( "FXPool.Release(null)" );
                return;
            }

            string FXPrefabName = go.name;
            if (!instance.UnusedFX.ContainsKey(FXPrefabName))
            {
                instance.UnusedFX.Add(FXPrefabName, new Queue<GameObject>());
            }

            instance.UnusedFX[FXPrefabName].Enqueue(go);
           
            Projectile p = go.GetComponent<Projectile>();
            if (null != p)
                p.Reset();

            TrailRenderer trail = go.GetComponent<TrailRenderer>( );
            if ( null != trail ) {
                // SpawnTrail restores the prefab's trail time when this object is reused.
                trail.time = -1;
            }

            // Get reactivates it with SetActive(true).
            go.SetActive(false);
        }

        /// <summary>
        /// The coroutine runs on the pool's GameObject, so the delay ends with that object's
        /// lifetime.
        /// </summary>
        static public void Release(GameObject go, float time)
        {
            instance.StartCoroutine(TimedRelease(go, time));
        }

        /// <summary>
        /// The prefab must carry a Projectile component. Time is reset to 0 and the target set
        /// before Init runs.
        /// </summary>
        static public GameObject SpawnProjectile(string FXPrefabName, Vector3 position, Vector3 target)
        {
            GameObject go = Get(FXPrefabName);
            AudioSource audio;
            
            // Set Sound-Volume
            AudioSource[] audios = go.GetComponentsInChildren<AudioSource>();
            for (int i=0; i<audios.Length; i++)
            {
                audio = audios[i];
                audio.volume = SoundManagerComponent.GetVolumeByCategory(SoundManagerComponent.AudioCategories.SFX_Combat);
            }

            go.transform.position = position;
            go.GetComponent<Projectile>().Time = 0;
            go.GetComponent<Projectile>().TargetPosition = target;
            go.GetComponent<Projectile>().Init();
            return go;
        }

        /// <summary>
        /// A time of 0 schedules no release, and the caller must call Release itself.
        /// </summary>
        public static GameObject SpawnEffect(string FXPrefabName, Vector3 position, float time = 0f)
        {
            GameObject go = Get(FXPrefabName);

            // Set Sound-Volume
            AudioSource[] audios = go.GetComponentsInChildren<AudioSource>();
            AudioSource audio;

            for (int i = 0; i < audios.Length; i++)
            {
                audio = audios[i];
                audio.volume = SoundManagerComponent.GetVolumeByCategory(SoundManagerComponent.AudioCategories.SFX_Combat);
            }

            go.transform.position = position;

            if ( time != 0f )
                instance.StartCoroutine(TimedRelease(go, time));

            return go;
        }

        /// <summary>
        /// Same as the overload above, but also sets the rotation.
        /// </summary>
        public static GameObject SpawnEffect(string FXPrefabName, Vector3 position, Quaternion rotation, float time = 0f)
        {
            GameObject go = Get(FXPrefabName);

            // Set Sound-Volume
            AudioSource[] audios = go.GetComponentsInChildren<AudioSource>();
            AudioSource audio;

            for (int i = 0; i < audios.Length; i++)
            {
                audio = audios[i];
                audio.volume = SoundManagerComponent.GetVolumeByCategory(SoundManagerComponent.AudioCategories.SFX_Combat);
            }

            go.transform.position = position;
            go.transform.rotation = rotation;

            if (time != 0f)
                instance.StartCoroutine(TimedRelease(go, time));

            return go;
        }

        /// <summary>
        /// The object is reparented to the given transform at its local origin. Release does not
        /// reparent it back to the pool.
        /// </summary>
        public static GameObject SpawnTrail(string FXPrefabName, Transform parent)
        {
            GameObject go = Get(FXPrefabName);
            go.transform.parent = parent;
            go.transform.localPosition = new Vector3();
            TrailRenderer tr = go.GetComponent<TrailRenderer>();
            if ( null != tr ) {
                // Reads the trail time from the prefab, undoing the value Release set.
                tr.time = instance.GetFXTemplateByName( FXPrefabName ).Prefab.GetComponent<TrailRenderer>().time;
            }

            return go;
        }

        /// <summary>
        /// WaitForSeconds waits in scaled game time.
        /// </summary>
        public static IEnumerator TimedRelease(GameObject o, float time)
        {
            yield return new WaitForSeconds(time);
            Release(o);
        }

        private void LoadFXTemplates()
        {
            FXTemplates = new Dictionary<string, FXTemplate>();
            // Templates are keyed by their Name, so a later template with the same Name replaces
            // an earlier one.
            Object[] templates = UnityEngine.Resources.LoadAll("FX", typeof(FXTemplate));

            FXTemplate t;
            foreach (Object item in templates)
            {
                t = (FXTemplate)item;
                FXTemplates[t.Name] = t;
            }
        }

        /// <summary>
        /// An unknown name is logged, then thrown as KeyNotFoundException.
        /// </summary>
        private FXTemplate GetFXTemplateByName(string templateName)
        {
            if (null == FXTemplates)
            {
                LoadFXTemplates();
            }

            if (FXTemplates.ContainsKey(templateName))
            {
                return FXTemplates[templateName];
            }
            else
            {
                Debug.LogWarning( "not found " + templateName );
                throw new System.Collections.Generic.KeyNotFoundException("projectile type " + templateName + " unknown");
            }
        }
    }
}
