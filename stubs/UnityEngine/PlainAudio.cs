// Stand-in for Unity's audio: sources keep their settings and a playing flag; no sound is made.
namespace UnityEngine
{
    public enum AudioRolloffMode
    {
        Logarithmic = 0,
        Linear = 1,
    }

    /// <summary>A sound asset; it holds no samples.</summary>
    public class AudioClip : Object
    {
    }

    /// <summary>Marks the object that hears; nothing is heard.</summary>
    public class AudioListener : Behaviour
    {
    }

    /// <summary>A sound source that keeps its settings and whether Play or Stop was called last.</summary>
    public class AudioSource : Behaviour
    {
        private bool playing;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool mute;
        public bool playOnAwake = true;
        public float dopplerLevel = 1f;
        public float minDistance = 1f;
        public float maxDistance = 500f;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;

        public bool isPlaying { get { return playing; } }

        public void Play()
        {
            playing = true;
        }

        public void Stop()
        {
            playing = false;
        }

        /// <summary>Fire and forget: changes nothing on the source.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
        }
    }
}
