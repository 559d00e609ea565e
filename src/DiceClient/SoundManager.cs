/*
 * Central audio player: one looping music source, a fixed pool of effect sources as child objects,
 * and a name-to-clip table filled from the "sound" asset bundle. Each played volume is the
 * per-call volume times a master volume read from PlayerPrefs, so UpdateOption can rescale sources
 * that already exist. Oninit must run before any Play or Stop call because it builds the sources
 * and the table. Release destroys them, after which Oninit may run again.
 */
using UnityEngine;
using System.Collections.Generic;


namespace DiceClient
{
    public class SoundManager : MonoSingleton<SoundManager>
    {
        /// <summary>
        /// Pairs one AudioSource with its requested relative volume. This is kept apart from the
        /// source's real volume so the master level can be reapplied later without losing it.
        /// </summary>
        public class DiceSound
        {
            private AudioSource mAudioSource = null;
            private float mVolume = 1.0f;
            public bool isPlaying
            {
                get
                {
                    // A released or never-assigned source counts as not playing instead of
                    // throwing.
                    if (mAudioSource == null)
                        return false;
                    return mAudioSource.isPlaying;
                }
            }

            public AudioSource AudioSource
            {
                get
                {
                    if (mAudioSource == null)
                        return null;
                    return mAudioSource;
                }
            }

            public float Volume
            {
                get
                {
                    return mVolume;
                }
                set
                {
                    mVolume = value;
                }
            }

            public DiceSound(AudioSource audio)
            {
                mAudioSource = audio;
                mVolume = 1.0f;
            }

            public DiceSound(AudioSource audio, float v)
            {
                mAudioSource = audio;
                mVolume = v;
            }

            /// <summary>
            /// Destroys the whole child GameObject that holds the source, not only the component,
            /// then drops the reference.
            /// </summary>
            public void Release()
            {
                Destroy(mAudioSource.gameObject);
                mAudioSource = null;
            }
        }

        /// <summary>
        /// Music source used by PlayLoop and StopLoop. It is null until Oninit runs and again after
        /// Release.
        /// </summary>
        public DiceSound player;
        /// <summary>
        /// Pool of fxAudioCount entries built by CreateAudioSource. PlayOnce takes the first entry
        /// that is not playing.
        /// </summary>
        public DiceSound[] fxPlayers;

        //Effect의 최고 볼륨.
        private float effectMasterVolume;
        //Music의 최고 볼륨.
        private float musicMasterVolume;

        //fxPlayer의 갯수
        private int fxAudioCount = 36;

        /// <summary>
        /// Add in Oninit throws on a repeated name, so this table must be cleared by Release before
        /// Oninit runs again.
        /// </summary>
        private Dictionary<string, AudioClip> dicSounds = new Dictionary<string, AudioClip>();

        public float GetEffectMasterVolume()
        {
            return effectMasterVolume;
        }

        public float GetMusicMasterVolume()
        {
            return musicMasterVolume;
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Release();
        }

        /// <summary>
        /// Can be called before Oninit, because a null player and a null pool are skipped. After it
        /// runs, Play and Stop calls need Oninit again.
        /// </summary>
        public void Release()
        {
            if (player != null)
                player.Release();
            player = null;

            if (fxPlayers != null)
            {
                for (int i = 0; i < fxPlayers.Length; ++i)
                    fxPlayers[i].Release();
            }
            fxPlayers = null;

            dicSounds.Clear();
        }

        public void Awake()
        {
            // The sources do not exist yet, so at this point UpdateOption only reads the master
            // volumes and writes their defaults.
            UpdateOption();
            DontDestroyOnLoad();
        }

        /// <summary>
        /// Missing keys are stored as 1, meaning full volume. Each existing source then gets its
        /// relative volume times the matching master; for example, music at 0.5 with MusicVolume
        /// 0.6 plays at 0.3.
        /// </summary>
        public void UpdateOption()
        {
            if (PlayerPrefs.HasKey("EffectVolume") == false)
            {
                PlayerPrefs.SetFloat("EffectVolume", 1f);
            }
            if (PlayerPrefs.HasKey("MusicVolume") == false)
            {
                PlayerPrefs.SetFloat("MusicVolume", 1f);
            }
            effectMasterVolume = PlayerPrefs.GetFloat("EffectVolume");
            musicMasterVolume = PlayerPrefs.GetFloat("MusicVolume");

	
			if (player != null)
			{
				player.AudioSource.volume = player.Volume * musicMasterVolume;
			}

			if (fxPlayers != null)
			{
				for (int i = 0; i < fxPlayers.Length; i++)
				{
					DiceSound sound = fxPlayers[i];
					sound.AudioSource.volume = sound.Volume * effectMasterVolume;
				}
			}
        }

        /// <summary>
        /// Each source sits on its own child GameObject named "player" or "fxPlayer_&lt;index&gt;",
        /// so Release can destroy each one.
        /// </summary>
        private void CreateAudioSource()
        {
            GameObject go = null;

            go = new GameObject("player");
            go.transform.parent = gameObject.transform;
            player = new DiceSound(go.AddComponent<AudioSource>());

            fxPlayers = new DiceSound[fxAudioCount];
            for (int i = 0; i < fxPlayers.Length; ++i)
            {
                go = new GameObject("fxPlayer_" + i);
                go.transform.parent = gameObject.transform;
                fxPlayers[i] = new DiceSound(go.AddComponent<AudioSource>());
            }
        }

        /// <summary>
        /// Scans from index 0 and returns null when every source is busy. Callers then drop the
        /// sound.
        /// </summary>
        private DiceSound GetIdleFxPlayer()
        {
            for (int i = 0; i < fxPlayers.Length; ++i)
            {
                if (fxPlayers[i].isPlaying == false)
                {
                    return fxPlayers[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Master volumes come first, then the sources, then the clip table. Any bundle object that
        /// is not an AudioClip is stored as null under its name.
        /// </summary>
        public void Oninit()
        {
            if (PlayerPrefs.HasKey("EffectVolume") == false)
            {
                PlayerPrefs.SetFloat("EffectVolume", 1f);
            }
            if (PlayerPrefs.HasKey("MusicVolume") == false)
            {
                PlayerPrefs.SetFloat("MusicVolume", 1f);
            }
            effectMasterVolume = PlayerPrefs.GetFloat("EffectVolume");
            musicMasterVolume = PlayerPrefs.GetFloat("MusicVolume");

            CreateAudioSource();
            Object[] objs = ResourceMgr.Instance.LoadFromAssetBundleAll("sound");

            for (int i = 0; i < objs.Length; ++i)
            {
                this.dicSounds.Add(objs[i].name, objs[i] as AudioClip);
            }
        }

        /// <summary>
        /// Returns null for an unknown name or a full pool; otherwise it returns the source used.
        /// For example, volum 0.5 with EffectVolume 0.8 plays at 0.4.
        /// </summary>
        public AudioSource PlayOnce(string s, float volum = 1f)
        {
            DiceSound dice = null;

            if (this.dicSounds.ContainsKey(s) == false)
            {
                return null;
            }

            dice = GetIdleFxPlayer();
            if (dice == null)
                return null;

            dice.Volume = volum;
            dice.AudioSource.volume = effectMasterVolume * dice.Volume;
            dice.AudioSource.PlayOneShot(this.dicSounds[s]);
            return dice.AudioSource;
        }

        public AudioSource PlayOnce(AudioClip clip, float volum = 1f)
        {
            DiceSound dice = null;

            dice = GetIdleFxPlayer();
            if (dice == null)
                return null;

            dice.Volume = volum;
            dice.AudioSource.volume = effectMasterVolume * dice.Volume;
            dice.AudioSource.PlayOneShot(clip);
            return dice.AudioSource;
        }

        /// <summary>
        /// The clip and the loop flag are always set, but volume and Play are applied only while
        /// the music source is idle. While music is playing, the new volum is ignored.
        /// </summary>
        public void PlayLoop(string s, float volum = 1f)
        {
            if (this.dicSounds.ContainsKey(s) == false)
                return;

            player.AudioSource.clip = this.dicSounds[s];
            player.AudioSource.loop = true;
            if (player.isPlaying == false)
            {
                player.Volume = volum;
                player.AudioSource.volume = musicMasterVolume * player.Volume;
                player.AudioSource.Play();
            }
        }

        public void StopLoop()
        {
            player.AudioSource.Stop();
        }

        /// <summary>
        /// Stops every pool source. Like StopLoop, it needs the sources created by Oninit.
        /// </summary>
        public void StopEffect()
        {
            for (int i = 0; i < fxPlayers.Length; ++i)
            {
                fxPlayers[i].AudioSource.Stop();
            }
        }

        /// <summary>
        /// Returns null for an unknown name instead of throwing.
        /// </summary>
        public AudioClip GetClip(string name)
        {
            if (dicSounds.ContainsKey(name) == false)
            {
                return null;
            }
            return dicSounds[name];
        }
    }
}
