// Stand-in for UnityEngine.AudioClip and AudioSource (Unity is not on this machine): no sound; play position kept against unscaled time.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        // Placeholder clips (missing sound files) are silent and empty.
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        bool playing, paused;
        float start, pausedAt;
        static float Now => Time.unscaledTime;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public float time
        {
            get => !playing ? 0f : paused ? pausedAt : (Now - start) * pitch;
            set { pausedAt = value; start = Now - value / pitch; }
        }
        // A clip that is not looped stops at its end.
        public bool isPlaying => playing && !paused && clip != null && (loop || time < clip.length);
        public void Play() { playing = true; paused = false; start = Now; }
        public void Stop() { playing = paused = false; }
        public void Pause() { if (playing && !paused) { pausedAt = time; paused = true; } }
        public void UnPause() { if (paused) { paused = false; time = pausedAt; } }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }
}
