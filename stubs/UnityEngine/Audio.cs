// Stand-in for Unity's audio (AudioClip, AudioSource): no sound comes out; a source keeps its settings and plays for its clip's length.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>A placeholder clip the host names, lasting the given seconds (one by default).</summary>
        public AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public AudioClip() : this(string.Empty, 1f) { }

        public float length { get; private set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public bool mute;
        private bool playing;
        private float playEnd, oneShotEnd;

        private static float Now { get { return Time.unscaledTime; } }

        private float Duration(AudioClip c) { return c.length / Mathf.Max(Mathf.Abs(pitch), 0.01f); }

        /// <summary>True from Play until Stop or the clip's end (never ending while looping), or while a one-shot sounds.</summary>
        public bool isPlaying
        {
            get { return isActiveAndEnabled && ((playing && (loop || Now < playEnd)) || Now < oneShotEnd); }
        }

        public void Play()
        {
            if (clip == null) return;
            playing = true;
            playEnd = Now + Duration(clip);
        }

        public void Stop() { playing = false; oneShotEnd = 0f; }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            oneShotEnd = Mathf.Max(oneShotEnd, Now + Duration(clip));
        }
    }
}
