// Stand-in for the Unity engine's AudioSource: a plain holder; Play/Stop only track the playing state
// (no sound; a clip counts as playing for its length in game time, a looping one until Stop).
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        float startedAt;
        bool playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;
        float vol = 1f;

        /// <summary>0..1, as in the engine.</summary>
        public float volume { get { return vol; } set { vol = Mathf.Clamp(value, 0f, 1f); } }

        public bool isPlaying => playing && clip != null && (loop || Time.time - startedAt < clip.length);

        public void Play()
        {
            playing = true;
            startedAt = Time.time;
        }

        public void Stop() { playing = false; }
    }
}
