// Stand-in for Unity's ParticleSystem (UnityEngine): no particles are made. The system records
// its settings, and Play makes it count as playing for its duration on Time.time (a looping
// system until stopped). Missing art: a system's duration is 1 second unless it is set.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [SerializeField] private float m_Duration = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private Color m_StartColor = Color.white;
        private bool playing;
        private float playEnd;
        private int playFrame;

        public bool isPlaying
        {
            get
            {
                if (!playing)
                    return false;
                if (m_Loop || Time.frameCount == playFrame || Time.time < playEnd)
                    return true;
                playing = false;
                return false;
            }
        }

        // The main settings; writing through the module changes this system.
        public MainModule main { get { return new MainModule(this); } }

        public Color startColor
        {
            get { return m_StartColor; }
            set { m_StartColor = value; }
        }

        public void Play()
        {
            if (isPlaying)
                return;
            playing = true;
            playFrame = Time.frameCount;
            playEnd = Time.time + m_Duration;
        }

        public void Stop()
        {
            playing = false;
        }

        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system)
            {
                this.system = system;
            }

            public float duration
            {
                get { return system.m_Duration; }
                set { system.m_Duration = value; }
            }

            public bool loop
            {
                get { return system.m_Loop; }
                set { system.m_Loop = value; }
            }

            public MinMaxGradient startColor
            {
                get { return new MinMaxGradient(system.m_StartColor); }
                set { system.m_StartColor = value.color; }
            }
        }

        // A start colour setting; only the single-colour form is kept.
        public struct MinMaxGradient
        {
            public MinMaxGradient(Color color)
            {
                this.color = color;
            }

            public Color color { get; set; }

            public static implicit operator MinMaxGradient(Color color)
            {
                return new MinMaxGradient(color);
            }
        }
    }
}
