// Stand-in for the Unity engine (headless): audio sources/clips and the video player/clips (they keep their play state, no output)
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public bool loop;
        bool playing;
        /// <summary>
        /// Stays true until Stop while a clip is set, because no time passes here. In Unity, a clip
        /// that does not loop stops at its end and isPlaying turns false.
        /// </summary>
        public bool isPlaying => playing && clip != null;
        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }
}

namespace UnityEngine.Video
{
    public enum VideoAudioOutputMode { None, AudioSource, Direct, APIOnly }

    public class VideoClip : Object
    {
        public uint width { get; internal set; }
        public uint height { get; internal set; }
        public double length { get; internal set; }
    }

    public class VideoPlayer : Behaviour
    {
        public VideoClip clip;
        public string url = "";
        public bool isLooping, playOnAwake = true;
        public VideoAudioOutputMode audioOutputMode = VideoAudioOutputMode.Direct;
        public ushort controlledAudioTrackCount;
        int enabledTracks; // bit per audio track
        AudioSource[] targets = new AudioSource[0];
        bool playing, paused;

        // Play without a source is accepted (as the engine does) and takes effect once a clip is set.
        public bool isPlaying => playing && !paused && (clip != null || !string.IsNullOrEmpty(url));
        public void Play() { playing = true; paused = false; }
        public void Pause() { if (playing) paused = true; }
        public void Stop() { playing = paused = false; }

        public void EnableAudioTrack(ushort trackIndex, bool enabled) => enabledTracks = enabled ? enabledTracks | 1 << trackIndex : enabledTracks & ~(1 << trackIndex);
        public bool IsAudioTrackEnabled(ushort trackIndex) => (enabledTracks & 1 << trackIndex) != 0;
        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            if (trackIndex >= targets.Length) System.Array.Resize(ref targets, trackIndex + 1);
            targets[trackIndex] = source;
        }
        public AudioSource GetTargetAudioSource(ushort trackIndex) => trackIndex < targets.Length ? targets[trackIndex] : null;
    }
}
