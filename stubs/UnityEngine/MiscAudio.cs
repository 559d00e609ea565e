// Stand-in for Unity's audio (UnityEngine): AudioClip and AudioSource. No sound is made; the
// source only records what it was told. A clip plays for its length on Time.time (a blank clip
// has length 0, so it has stopped by the next frame); a looping source plays until stopped.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] private float m_Length;

        private AudioClip()
        {
        }

        public float length { get { return m_Length; } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private float m_Volume = 1f;
        private bool playing;
        private bool mainPlaying;
        private float playEnd;
        private int playFrame;

        public AudioClip clip
        {
            get { return m_Clip; }
            set { m_Clip = value; }
        }

        public bool loop
        {
            get { return m_Loop; }
            set { m_Loop = value; }
        }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        public bool isPlaying
        {
            get
            {
                if (!playing)
                    return false;
                if ((mainPlaying && m_Loop) || Time.frameCount == playFrame || Time.time < playEnd)
                    return true;
                playing = false;
                return false;
            }
        }

        public void Play()
        {
            Begin(m_Clip);
            mainPlaying = playing;
        }

        // A one-shot runs beside the main clip; here it only keeps the source busy as long.
        public void PlayOneShot(AudioClip clip)
        {
            if (clip == null)
                return;
            float end = Time.time + clip.length;
            if (!isPlaying || end > playEnd)
                playEnd = end;
            playing = true;
            playFrame = Time.frameCount;
        }

        public void Stop()
        {
            playing = false;
            mainPlaying = false;
        }

        private void Begin(AudioClip c)
        {
            if (c == null)
            {
                playing = false;
                return;
            }
            playing = true;
            playFrame = Time.frameCount;
            playEnd = Time.time + c.length;
        }
    }
}
