// Stand-in for the engine's sound: AudioClip, AudioSource, AudioType and UnityEngine.Audio's mixer.
// Sound is a device: nothing is heard. A clip holds real sample data; a source keeps what it plays,
// how loud and where it is in the clip, and stops by itself once the clip's length has passed in
// frame time (unless it loops). AudioSource.History lists every clip that was started, in order.
// A mixer keeps the values set on its parameters.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Audio;

namespace UnityEngine
{
    public enum AudioType { WAV = 20 }

    public sealed class AudioClip : Object
    {
        private float[] data;

        private AudioClip() { }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        /// <summary>A silent clip of lengthSamples samples per channel, to be filled with SetData.</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
        }

        /// <summary>Copies interleaved samples from offsetSamples (counted per channel) into the buffer.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0 || offsetSamples > samples) return false;
            int start = offsetSamples * channels;
            Array.Copy(this.data, start, data, 0, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        /// <summary>Writes interleaved samples at offsetSamples (counted per channel).</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null || offsetSamples < 0 || offsetSamples > samples) return false;
            int start = offsetSamples * channels;
            Array.Copy(data, 0, this.data, start, Math.Min(data.Length, this.data.Length - start));
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        /// <summary>One start of a clip: by Play, or by PlayOneShot.</summary>
        public readonly struct Played
        {
            public readonly AudioSource Source;
            public readonly AudioClip Clip;
            public readonly bool OneShot;
            public readonly float Time;

            internal Played(AudioSource source, AudioClip clip, bool oneShot)
            {
                Source = source;
                Clip = clip;
                OneShot = oneShot;
                Time = UnityEngine.Time.time;
            }
        }

        /// <summary>Every clip started since the last reset, in order.</summary>
        public static readonly List<Played> History = new List<Played>();

        /// <summary>The clips of History.</summary>
        public static IReadOnlyList<AudioClip> PlayedClips => History.Select(p => p.Clip).ToList();

        private static readonly List<AudioSource> playing = new List<AudioSource>();

        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private AudioMixerGroup m_OutputAudioMixerGroup;
        private float position;

        static AudioSource()
        {
            Host.FrameStarting += Advance;
            Host.Resetting += () =>
            {
                History.Clear();
                playing.Clear();
            };
        }

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => m_OutputAudioMixerGroup; set => m_OutputAudioMixerGroup = value; }
        public bool isPlaying { get; private set; }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get => position;
            set => position = clip != null ? Mathf.Clamp(value, 0f, clip.length) : value;
        }

        /// <summary>Plays the clip from time; a source that is already playing starts again from the beginning.</summary>
        public void Play()
        {
            if (!CanPlay() || clip == null) return;
            if (isPlaying) position = 0f;
            isPlaying = true;
            if (!playing.Contains(this)) playing.Add(this);
            History.Add(new Played(this, clip, false));
        }

        public void Stop()
        {
            isPlaying = false;
            position = 0f;
            playing.Remove(this);
        }

        /// <summary>Plays a clip over whatever the source plays; it changes neither clip nor isPlaying.</summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
            {
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
                return;
            }
            if (!CanPlay()) return;
            History.Add(new Played(this, clip, true));
        }

        private bool CanPlay()
        {
            if (isActiveAndEnabled) return true;
            Debug.LogWarning("Can not play a disabled audio source");
            return false;
        }

        internal override void OnEnabled()
        {
            if (playOnAwake && clip != null) Play();
        }

        internal override void OnSleep() => Stop();

        internal override void OnUnregister() => playing.Remove(this);

        private static void Advance()
        {
            foreach (var source in playing.ToArray())
            {
                if (source.IsDestroyed || source.clip == null) { source.Stop(); continue; }
                float length = source.clip.length;
                source.position += Time.unscaledDeltaTime;
                if (source.position < length) continue;
                if (source.loop && length > 0f) source.position %= length;
                else source.Stop();
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        /// <summary>The host's part: a mixer asset.</summary>
        public AudioMixer(string name = "") => this.name = name;

        public bool SetFloat(string name, float value)
        {
            parameters[name] = value;
            return true;
        }

        /// <summary>False for a parameter that was never set.</summary>
        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        /// <summary>The host's part: a group of a mixer.</summary>
        public AudioMixerGroup(AudioMixer audioMixer, string name)
        {
            this.audioMixer = audioMixer;
            this.name = name;
        }

        public AudioMixer audioMixer { get; }
    }
}
