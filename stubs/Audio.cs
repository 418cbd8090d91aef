// Stand-in for the Unity engine (UnityEngine): audio clips that hold their samples, sources whose
// time runs with the frames while playing, listeners, and a device stand-in for the microphone that
// records silence.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        float[] data;

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[lengthSamples * channels]
            };
        }

        /// <summary>
        /// Fills the array with interleaved samples from the given sample frame on.
        /// </summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(this.data, start, data, 0, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(data, 0, this.data, start, Math.Min(data.Length, this.data.Length - start));
            return true;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// Plays from its time on; stops and rewinds at the clip's end unless it loops.
    /// </summary>
    public class AudioSource : Behaviour
    {
        static readonly List<AudioSource> playing = new List<AudioSource>();

        static AudioSource()
        {
            PlayerLoop.EarlyUpdate += Advance;
        }

        [SerializeField] AudioClip audioClip;
        float position;
        bool paused;

        public bool playOnAwake = true;
        public bool loop;
        public float volume = 1f;
        public float spatialBlend;
        public bool spatialize;
        public int priority = 128;

        public AudioClip clip
        {
            get => audioClip;
            set => audioClip = value;
        }

        public bool isPlaying { get; private set; }

        public float time
        {
            get => position;
            set => position = value;
        }

        void OnEnable()
        {
            if (playOnAwake && audioClip != null)
            {
                Play();
            }
        }

        void OnDisable()
        {
            SetPlaying(false);
        }

        public void Play()
        {
            if (audioClip == null)
            {
                return;
            }
            paused = false;
            SetPlaying(true);
        }

        public void Pause()
        {
            if (isPlaying)
            {
                paused = true;
                SetPlaying(false);
            }
        }

        /// <summary>
        /// Resumes a paused source; does nothing to one that is not paused.
        /// </summary>
        public void UnPause()
        {
            if (paused)
            {
                Play();
            }
        }

        public void Stop()
        {
            paused = false;
            position = 0;
            SetPlaying(false);
        }

        void SetPlaying(bool on)
        {
            isPlaying = on;
            playing.Remove(this);
            if (on)
            {
                playing.Add(this);
            }
        }

        static void Advance()
        {
            foreach (AudioSource source in playing.ToArray())
            {
                if (source.destroyed || source.audioClip == null)
                {
                    playing.Remove(source);
                    continue;
                }
                source.position += Time.unscaledDeltaTime;
                if (source.position >= source.audioClip.length)
                {
                    if (source.loop && source.audioClip.length > 0)
                    {
                        source.position %= source.audioClip.length;
                    }
                    else
                    {
                        source.Stop();
                    }
                }
            }
        }
    }

    /// <summary>
    /// Device stand-in: one microphone that records silence at the requested rate, its position
    /// advancing with the game's time.
    /// </summary>
    public static class Microphone
    {
        const string deviceName = "Stand-in Microphone";
        static AudioClip recording;
        static float startTime;
        static bool looping;

        public static string[] devices => new[] { deviceName };

        /// <summary>
        /// In this stub every device name gets the same fixed range of 8000 to 16000. Unity reports
        /// the named device's own range instead, with 0 for both values when the device takes any
        /// rate.
        /// </summary>
        public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
        {
            minFreq = 8000;
            maxFreq = 16000;
        }

        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (frequency <= 0 || lengthSec <= 0)
            {
                return null;
            }
            recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            startTime = Time.time;
            looping = loop;
            return recording;
        }

        public static void End(string deviceName)
        {
            recording = null;
        }

        public static bool IsRecording(string deviceName) =>
            recording != null && (looping || Time.time - startTime < recording.length);

        public static int GetPosition(string deviceName)
        {
            if (recording == null)
            {
                return 0;
            }
            int position = (int)((Time.time - startTime) * recording.frequency);
            return looping ? position % recording.samples : Math.Min(position, recording.samples);
        }
    }
}
