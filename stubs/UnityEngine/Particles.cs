// Stand-in for Unity's ParticleSystem with its main and emission modules: no particles; it keeps the state the game sets.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        [SerializeField] private bool m_Loop = true;
        [SerializeField] private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        [SerializeField] private bool m_EmissionEnabled = true;
        [SerializeField] private bool m_Playing = true;

        public struct MinMaxGradient
        {
            public Color color;

            public MinMaxGradient(Color color) { this.color = color; }
        }

        /// <summary>A view on the system's main settings: writes go to the system, as in Unity.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public bool loop { get { return system.m_Loop; } set { system.m_Loop = value; } }
            public MinMaxGradient startColor { get { return system.m_StartColor; } set { system.m_StartColor = value; } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.m_EmissionEnabled; } set { system.m_EmissionEnabled = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public bool isPlaying { get { return m_Playing && gameObject.activeInHierarchy; } }

        public void Play() { m_Playing = true; }
        public void Stop() { m_Playing = false; }
        public void Clear() { }
    }
}
