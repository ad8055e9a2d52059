/*
 * Manages game audio: per-category volumes from list settings, one-shot sounds and music through
 * two AudioSources added to the scene's AudioListener object, a looping playlist, and looping 3D
 * ambient sources spread over the map. InitializeComponent finds the view, subscribes to
 * visibility, map-loaded, mission-ended and setting changes, and sets up the sources.
 * UpdateComponent keeps the listener under the view's centre, rebuilds ambient sources after a map
 * load, scales ambient volume by recent camera movement and visibility, and advances the playlist.
 * A volume is the setting's index in the percent list times 0.1, times a per-category factor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalsaNia.BW.Game.Core;
using GalsaNia.BW.Game.Unity.ScriptableObjects;
using UnityEngine;
using Logger = GalsaNia.BW.Game.Core.Utils.Logger;
using GalsaNia.BW.Game.Core.Game;
using GalsaNia.BW.Game.Core.Layers;

namespace GalsaNia.BW.Game.Unity.Components
{
    public class SoundManagerComponent : GameComponent
    {
        private static List<string> volume = new List<string> { "0%", "10%", "20%", "30%", "40%", "50%", "60%", "70%", "80%", "90%", "100%" };

        /// <summary>
        /// Maps a path to its loaded clip. Failed loads are not stored.
        /// </summary>
        private Dictionary<string, AudioClip> _audioClipCache;

        protected GameViewComponent _view = null;

        AudioListener mListener;

        AudioSource mSoundSource;
        AudioSource mMusicSource;

        /// <summary>
        /// Set by OnMapLoaded and consumed by the next update that has a view.
        /// </summary>
        public bool ForceRebuild = false;
        /// <summary>
        /// Gates ground loading, ambient rebuilding and ambient volume updates.
        /// </summary>
        public bool IsIngame = false;
        /// <summary>
        /// Maps a ground ID to its VisualGround, whose Soundscape name Rebuild uses.
        /// </summary>
        private Dictionary<int, VisualGround> _visualGrounds = new Dictionary<int, VisualGround>();

        /// <summary>
        /// Entries are matched to ground soundscapes by Name.
        /// </summary>
        public List<AmbientSoundscape> Ambience = new List<AmbientSoundscape>();

        private List<AmbiSourceEntry> _ambientSources = new List<AmbiSourceEntry>();

        /// <summary>
        /// Instantiated by Play3D and must carry an AudioSource.
        /// </summary>
        public GameObject AmbientSourceTemplate = null;

        public AudioClip ThemeVictory;
        public AudioClip ThemeDefeat;

        public enum AudioCategories
        {
            Music,
            Video,
            Voice,
            SFX_Ambient,
            SFX_GUI,
            SFX_Combat,
            SFX_Movement
        }

        [Serializable]
        public class AudioCatMod
        {
            public AudioCategories Category;
            public float VolumeFactor;
        }

        [Serializable]
        public class AmbientSoundscape
        {
            public List<AudioClip> Clips;
            public string Name;
        }

        /// <summary>
        /// E.g. combat sound with "Sounds" at "50%" gives 5 × 0.1 × 0.6 = 0.3.
        /// </summary>
        public static List<AudioCatMod> AudioCatModifiers = new List<AudioCatMod>() {
            new AudioCatMod() { Category = AudioCategories.Music, VolumeFactor = 0.7f},
            new AudioCatMod() { Category = AudioCategories.Voice, VolumeFactor = 0.7f},
            new AudioCatMod() { Category = AudioCategories.Video, VolumeFactor = 0.7f},
            new AudioCatMod() { Category = AudioCategories.SFX_Ambient, VolumeFactor = 0.3f},
            new AudioCatMod() { Category = AudioCategories.SFX_GUI, VolumeFactor = 0.9f},
            new AudioCatMod() { Category = AudioCategories.SFX_Combat, VolumeFactor = 0.6f},
            new AudioCatMod() { Category = AudioCategories.SFX_Movement, VolumeFactor = 0.3f}
        };

        /// <summary>
        /// Height the listener is held at, whatever the view's height.
        /// </summary>
        public float FloorHeight = 0f;
        /// <summary>
        /// Cached ambient volume, refreshed when the "Sounds" setting changes.
        /// </summary>
        private float _ambientVolume = 0f;

        /// <summary>
        /// Starts at 0, so the first update with a view starts the first song.
        /// </summary>
        public float NextMusicCountdown = 0f;
        public int NextMusicIndex = 0;
        public List<AudioClip> Music;
        /// <summary>
        /// Seconds of silence added after each song's length.
        /// </summary>
        public int MusicPauseLength = 300;
        private Vector3 _pos;
        /// <summary>
        /// Sum of recent camera movement, decayed every update.
        /// </summary>
        private float _accuDistance = 0f;

        private static float GetVolume(string settingsName)
        {
            return volume.IndexOf(GameApplication.Instance.Settings.GetList(settingsName).Value) * 0.1f;
        }

        /// <summary>
        /// Music uses the "Music" setting, Voice and Video use "Video", and all other categories
        /// use "Sounds". A category with no factor gets 1 regardless of the settings.
        /// </summary>
        public static float GetVolumeByCategory(AudioCategories cat)
        {
            // Adjust based on category
            AudioCatMod audioCat = AudioCatModifiers.FirstOrDefault(ac=> ac.Category == cat);
            if(audioCat == null)
            {
                Debug.Log("Audio Category "+cat+" has no VolumeFactor assigned!");
                return 1f;
            }

            if (cat == AudioCategories.Music)
                return GetVolume("Music") * audioCat.VolumeFactor;
            else if (cat == AudioCategories.Voice || cat == AudioCategories.Video)
                return GetVolume("Video") * audioCat.VolumeFactor;
            else
                return GetVolume("Sounds") * audioCat.VolumeFactor;
        }

        /// <summary>
        /// Registers the three volume lists with a "50%" default.
        /// </summary>
        public static void InitSettings(SettingsManager settings)
        {
            settings.InitList("Sounds", "Game", volume, "50%");
            settings.InitList("Music", "Game", volume, "50%");
            settings.InitList("Video", "Game", volume, "50%");
        }

        public SoundManagerComponent()
            : base()
        {
            _audioClipCache = new Dictionary<string, AudioClip>();
        }

        /// <summary>
        /// Loads from Resources under "sounds/". A missing clip returns null and is looked up again
        /// on each call.
        /// </summary>
        public AudioClip LoadAudioClip(string path)
        {
            if (!_audioClipCache.ContainsKey(path))
            {
                AudioClip clip = UnityEngine.Resources.Load("sounds/" + path) as AudioClip;
                
                if(clip != null)
                    _audioClipCache[path] = clip;

                return clip;
            }
            else
                return _audioClipCache[path];
        }

        /// <summary>
        /// If the base fails, this returns false before any subscription. Grounds are loaded before
        /// any Rebuild can use them.
        /// </summary>
        public override bool InitializeComponent()
        {
            if (!base.InitializeComponent())
                return false;

            TimeLog t = new TimeLog();
            _view = GameApp.Components.Find<GameViewComponent>();
            Game.Map.Visibility.CurrentVisiblityChanged += OnVisiblityChanged;
            t.Log("SMC Base");
            if (IsIngame)
            {
                LoadVisualGrounds();
                t.Log("SMC LoadVisualGrounds");
            }
            InitAudioSources();
            t.Log("SMC InitAudioSources");
            GameApp.Settings.InitList("Sounds", "Game", volume, "50%").Changed +=SoundVolume_Changed;
            GameApp.Settings.InitList("Music", "Game", volume, "50%").Changed += MusicVolume_Changed;
            _ambientVolume = GetVolumeByCategory(AudioCategories.SFX_Ambient);
            Game.Map.OnMapLoaded += OnMapLoaded;
            Game.Mission.MissionEnded += Mission_MissionEnded;
            return true;
        }

        private void OnVisiblityChanged(object sender, EventArgs e)
        {
            SetAmbientVolume();
        }

        /// <summary>
        /// Reuses the scene's listener, or else adds one to the main camera or to any camera. Both
        /// sources go on the listener's object, once, since mListener is set afterwards.
        /// </summary>
        private void InitAudioSources()
        {
            if (mListener == null)
            {
                mListener = FindObjectOfType(typeof(AudioListener)) as AudioListener;

                if (mListener == null)
                {
                    Camera cam = Camera.main;

                    if (cam == null) cam = FindObjectOfType(typeof(Camera)) as Camera;
                    if (cam != null) mListener = cam.gameObject.AddComponent<AudioListener>();
                }

                mSoundSource = mListener.gameObject.AddComponent<AudioSource>();
                mMusicSource = mListener.gameObject.AddComponent<AudioSource>();
            }
        }

        /// <summary>
        /// Removes the handlers added in InitializeComponent. The audio sources and ambient objects
        /// are left in place.
        /// </summary>
        public override void DeinitializeComponent()
        {
            base.DeinitializeComponent();

            GameApp.Settings.GetList("Sounds").Changed -= SoundVolume_Changed;
            GameApp.Settings.GetList("Music").Changed -= MusicVolume_Changed;
            Game.Mission.MissionEnded -= Mission_MissionEnded;
            Game.Map.OnMapLoaded -= OnMapLoaded;
            Game.Map.Visibility.CurrentVisiblityChanged -= OnVisiblityChanged;
        }

        /// <summary>
        /// Only ambient sources need updating here, as PlaySound reads the volume on each call.
        /// </summary>
        private void SoundVolume_Changed(object sender, ValueChangedEventArgs<string> e)
        {
            _ambientVolume = GetVolumeByCategory(AudioCategories.SFX_Ambient);
            SetAmbientVolume();
        }
        /// <summary>
        /// proximityVol is 1/(d+1) clamped to [0.3, 1], e.g. d = 0 gives 1 and d = 1 gives 0.5,
        /// while d ≥ 2.33 gives 0.3. Sources on hexes hidden in the current visibility layer are
        /// muted.
        /// </summary>
        private void SetAmbientVolume()
        {
            if (!IsIngame) return;

            VisibilityLayer vis = Game.Map.Visibility.CurrentLayer;

            float proximityVol = Mathf.Clamp(1f / (_accuDistance+1f), 0.3f, 1f);

            foreach(AmbiSourceEntry ase in _ambientSources)
            {
                if (vis.IsVisible(ase.Pos))
                    ase.AudioSource.volume = _ambientVolume * proximityVol;
                else
                    ase.AudioSource.volume = 0f;
            }
        }
        /// <summary>
        /// Starts the next song at the new volume instead of adjusting the current one, which also
        /// advances NextMusicIndex.
        /// </summary>
        private void MusicVolume_Changed(object sender, ValueChangedEventArgs<string> e)
        {
            Logger.Log("Music volume changed to " + GetVolumeByCategory(AudioCategories.Music) + " e.g. " + e.NewValue); 
            PlayNextSong();
        }

        public void PlaySound(AudioClip clip, AudioCategories cat)
        {
            if (mSoundSource != null)
                mSoundSource.PlayOneShot(clip, GetVolumeByCategory(cat));
        }

        /// <summary>
        /// A null clip stops the music and leaves no clip on the source.
        /// </summary>
        public void PlayMusic(AudioClip clip)
        {
            if (mMusicSource != null)
            {
                mMusicSource.Stop();
                mMusicSource.clip = clip;
                mMusicSource.volume = GetVolumeByCategory(AudioCategories.Music);
                mMusicSource.Play();
            }
        }

        /// <summary>
        /// Unity's bool conversion treats a destroyed object as false.
        /// </summary>
        private bool IsActive(GameObject go)
        {
            return go && go.activeInHierarchy;
        }

        /// <summary>
        /// Does nothing until a GameViewComponent is found.
        /// </summary>
        public override void UpdateComponent(float dt)
        {
            base.UpdateComponent(dt);

            if (_view != null)
            {
                if(ForceRebuild)
                {
                    ForceRebuild = false;
                    Rebuild();
                }

                // Viewport point (0.5, 0.5) is the screen centre, projected into the world.
                Vector3 newPos = _view.ViewToWorld(new Vector3(0.5f, 0.5f));
                float distance = (_pos - newPos).magnitude;
                _pos = newPos;

                mListener.transform.position = new Vector3(_pos.x, FloorHeight, _pos.z);

                // After one move of 10 and then stillness, the sum reads 9.2, 8.46 and so on. The
                // decay is per frame, not per second.
                _accuDistance += distance;
                _accuDistance *= 0.92f;

                SetAmbientVolume();

                UpdateMusic(dt);
            }
        }

        private void UpdateMusic(float dt)
        {
            NextMusicCountdown -= dt;
            if (NextMusicCountdown < 0f)
                PlayNextSong();
        }

        /// <summary>
        /// With no songs, PlayMusic(null) stops the music and the countdown is left negative, so
        /// this runs again on every update.
        /// </summary>
        private void PlayNextSong()
        {
            if (Music.Count > 0)
            {
                // The post-increment and modulo cycle the list, e.g. with 3 songs an index of 4
                // plays song 1.
                AudioClip clip = Music[(NextMusicIndex++) % Music.Count];
                PlayMusic(clip);
                NextMusicCountdown = clip.length + MusicPauseLength;
            }
            else
                PlayMusic(null);
        }

        /// <summary>
        /// Rebuilding is deferred to the next update with a view.
        /// </summary>
        protected virtual void OnMapLoaded(object sender, EventArgs e)
        {
            ForceRebuild = true;
        }

        void Mission_MissionEnded(object sender, GalsaNia.BW.Game.Core.Missions.MissionEndEventArgs e)
        {
            // First requires a LocalHuman player and throws without one.
            Player player = Game.Processor.GetPlayers().First(p => p.PlayerType == PlayerType.LocalHuman);

            if (e.MissionEnd.IsTeamVictorious(player.Team))
            {
                PlayMusic(ThemeVictory);
            }
            else
            {
                PlayMusic(ThemeDefeat);
            }
        }

        /// <summary>
        /// Destroys all existing ambient sources, then places one source per 10×10 chunk of the
        /// ground grid for its most common soundscape.
        /// </summary>
        protected void Rebuild()
        {
            foreach(AmbiSourceEntry ase in _ambientSources)
            {
                ase.Destroy();
            }
            _ambientSources.Clear();

            if (IsIngame)
            {
                // Chunk

                Dictionary<string, int> dict = new Dictionary<string, int>();

                int w = Game.Map.Grounds.Width;
                int h = Game.Map.Grounds.Height;

                // Only chunks with x < w − 10 are used, e.g. w = 35 gives x = 0, 10, 20, while w =
                // 30 gives x = 0, 10.
                for (int x = 0; x < w - 10; x += 10)
                    for (int y = 0; y < h - 10; y += 10)
                    {
                        // Count soundscape-occurences
                        dict.Clear();
                        for (int xx = 0; xx < 10; xx++)
                            for (int yy = 0; yy < 10; yy++)
                            {
                                // Every ground ID on the map must be in _visualGrounds, or the
                                // indexer throws.
                                int g = Game.Map.Grounds[x + xx, y + yy];
                                string ss = _visualGrounds[g].Soundscape;

                                // A first occurrence stores 0, so counts are one below the real
                                // number, which leaves the ranking unchanged.
                                if (dict.ContainsKey(ss))
                                    dict[ss]++;
                                else
                                    dict[ss] = 0;
                            }

                        // Get most prominent soundscape in chunk
                        int s = int.MinValue;
                        string dominantSS = null;

                        // The comparison is strict, so on a tie the soundscape enumerated first
                        // wins.
                        foreach (KeyValuePair<string, int> pair in dict)
                        {
                            if (pair.Value > s)
                            {
                                s = pair.Value;
                                dominantSS = pair.Key;
                            }
                        }

                        if (dominantSS == null)
                            continue;
                        // Get soundscape object by name
                        AmbientSoundscape soundscape = Ambience.Where(ss => ss.Name == dominantSS).FirstOrDefault();

                        if (soundscape == null)
                            continue;

                        // Determine audio track of soundscape
                        int clipIndex = (x + y) % soundscape.Clips.Count;
                        AudioClip clip = soundscape.Clips[clipIndex];

                        if (clip == null)
                            continue;

                        // Determine playback position to avoid synchronized start
                        float time = (y * w + x) % clip.length;
                        // Centre of the chunk, used to place the source and for the visibility
                        // test in SetAmbientVolume. For the start time above, w = 50, x = 10, y =
                        // 20 and a 30 s clip give 1010 % 30 = 20 s.
                        Hex pos = new Hex(x + 5, y + 5);

                        AmbiSourceEntry ase = new AmbiSourceEntry(Play3D(clip, _view.HexToWorld(pos), AudioCategories.SFX_Ambient, time), pos);
                        _ambientSources.Add(ase);
                    }
            }

        }

        /// <summary>
        /// The volume set here holds only until the next SetAmbientVolume overwrites it. The clip
        /// loops from the given time.
        /// </summary>
        public GameObject Play3D(AudioClip clip, Vector3 pos, AudioCategories cat, float time)
        {
            GameObject go = Instantiate(AmbientSourceTemplate) as GameObject;
            go.transform.parent = gameObject.transform;
            go.transform.position = pos;
            AudioSource audio = go.GetComponent<AudioSource>();
            audio.clip = clip;
            audio.volume = GetVolumeByCategory(cat);
            audio.time = time;
            audio.loop = true;
            audio.Play();
            return go;
        }

        public class AmbiSourceEntry
        {
            private Hex _pos;

            private GameObject _sourceObject;

            public AmbiSourceEntry(GameObject obj, Hex pos)
            {
                _sourceObject = obj;
                _pos = pos;
            }

            public Hex Pos
            {
                get { return _pos; }
            }

            /// <summary>
            /// Looked up with GetComponent on each access.
            /// </summary>
            public AudioSource AudioSource
            {
                get { return _sourceObject.GetComponent<AudioSource>(); }
            }

            public void Destroy()
            {
                UnityEngine.Object.Destroy(_sourceObject);
            }
        }


        /// <summary>
        /// Grounds are keyed by MapID, and a later one with the same ID replaces an earlier one.
        /// </summary>
        private void LoadVisualGrounds()
        {
            _visualGrounds.Clear();

            foreach(VisualGround vg in ResourceCache.Get<VisualGround>("Terrain"))
            {
                _visualGrounds[vg.MapID] = vg;
            }
        }
    }

}
