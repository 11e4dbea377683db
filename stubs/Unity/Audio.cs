/*
 * Stand-in for the engine's audio: clips that keep their samples, sources that play them in the
 * frame step and hand each frame's samples to the OnAudioFilterRead of the components on their
 * GameObject, a one-pole low-pass filter, the listener, the output settings and mixer groups.
 * AudioSource.Played is a host-side record of every Play, read by the example and tests.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Audio;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object { public AudioMixer(string name = "Mixer") { this.name = name; } }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer;
        public AudioMixerGroup(string name = "Master", AudioMixer mixer = null) { this.name = name; audioMixer = mixer; }
    }
}

namespace UnityEngine
{
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public static class AudioSettings
    {
        public static int outputSampleRate = 48000;
    }

    /// <summary>Interleaved float samples: samples frames of channels values each.</summary>
    public sealed class AudioClip : Object
    {
        float[] data = new float[0];
        public int samples { get; private set; }
        public int channels { get; private set; } = 1;
        public int frequency { get; private set; } = 44100;
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            int ch = Math.Max(1, channels);
            return new AudioClip { name = name, samples = lengthSamples, channels = ch, frequency = frequency, data = new float[lengthSamples * ch] };
        }

        /// <summary>Copies data into the clip from frame offsetSamples, as much as fits.</summary>
        public bool SetData(float[] d, int offsetSamples)
        {
            int at = offsetSamples * channels, n = Math.Min(d.Length, data.Length - at);
            if (at < 0 || n < 0) return false;
            Array.Copy(d, 0, data, at, n);
            return true;
        }

        /// <summary>Copies the clip from frame offsetSamples into data, as much as fits.</summary>
        public bool GetData(float[] d, int offsetSamples)
        {
            int at = offsetSamples * channels, n = Math.Min(d.Length, data.Length - at);
            if (at < 0 || n < 0) return false;
            Array.Copy(data, at, d, 0, n);
            return true;
        }

        internal float Sample(int frame, int ch) => data[frame * channels + ch % channels];
    }

    public class AudioSource : Behaviour
    {
        /// <summary>Host-side recorder (not an engine API): one entry per Play, with the
        /// source's world position and the effective volume.</summary>
        public static readonly List<(AudioClip clip, Vector3 position, float volume, float pitch, AudioMixerGroup group, float spatialBlend)> Played = new();

        public AudioClip clip;
        public float volume = 1f, pitch = 1f, spatialBlend, dopplerLevel = 1f, minDistance = 1f, maxDistance = 500f;
        public bool loop, playOnAwake = true, mute, ignoreListenerPause;
        public AudioRolloffMode rolloffMode = AudioRolloffMode.Logarithmic;
        public int priority = 128;
        public AudioMixerGroup outputAudioMixerGroup;
        public bool isPlaying { get; private set; }

        double pos, due;        // read position in clip frames; output frames owed (fractional part kept)

        void OnEnable() { if (playOnAwake && clip != null) Play(); }
        void OnDisable() => Stop();

        public void Play()
        {
            if (clip == null) return;
            if (isPlaying || pos >= clip.samples) pos = 0;
            isPlaying = true;
            Played.Add((clip, transform.position, volume, pitch, outputAudioMixerGroup, spatialBlend));
        }

        public void Stop() { isPlaying = false; pos = 0; }

        /// <summary>Mixes this frame's samples of the clip into a buffer at the output rate and hands it
        /// to every OnAudioFilterRead on the GameObject, in component order.</summary>
        protected internal override void OnEngineFrame(float dt)
        {
            if (!isPlaying) { due = 0; return; }
            due += dt * AudioSettings.outputSampleRate;
            int n = (int)due;
            due -= n;
            if (clip == null) { isPlaying = false; return; }
            int ch = clip.channels;
            float[] buf = new float[n * ch];
            if (!Mix(mute ? 0f : volume, buf, ch)) { isPlaying = false; pos = 0; }
            foreach (Component c in gameObject.GetComponents<Component>())
            {
                if (c == null || c is Behaviour b && !b.enabled) continue;
                MethodInfo m = FilterOf(c.GetType());
                if (m != null) m.Invoke(c, new object[] { buf, ch });
            }
        }

        /// <summary>Adds clip frames to buf stepping by frequency*pitch/outputRate; false when it ended.</summary>
        bool Mix(float gain, float[] buf, int ch)
        {
            AudioClip c = clip;
            double step = (double)c.frequency * pitch / AudioSettings.outputSampleRate;
            int frames = buf.Length / ch;
            for (int i = 0; i < frames; i++)
            {
                if (pos >= c.samples || pos < 0)
                {
                    if (!loop || c.samples == 0) return false;
                    pos = (pos % c.samples + c.samples) % c.samples;
                }
                int f = (int)pos;
                for (int k = 0; k < ch; k++) buf[i * ch + k] += c.Sample(f, k) * gain;
                pos += step;
            }
            return loop || pos < c.samples;
        }

        static readonly Dictionary<Type, MethodInfo> filters = new();
        static MethodInfo FilterOf(Type t)
        {
            if (filters.TryGetValue(t, out MethodInfo m)) return m;
            for (Type x = t; x != null && m == null; x = x.BaseType)
                m = x.GetMethod("OnAudioFilterRead", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, new[] { typeof(float[]), typeof(int) }, null);
            return filters[t] = m;
        }
    }

    /// <summary>One-pole low-pass at cutoffFrequency.</summary>
    public class AudioLowPassFilter : Behaviour
    {
        public float cutoffFrequency = 5000f;
        float[] y;
        int yOf; // instance id owning y: a clone would share it, so it makes its own

        void OnAudioFilterRead(float[] data, int channels)
        {
            if (y == null || y.Length != channels || yOf != GetInstanceID()) { y = new float[channels]; yOf = GetInstanceID(); }
            float a = 1f - (float)Math.Exp(-2.0 * Math.PI * Math.Max(0f, cutoffFrequency) / AudioSettings.outputSampleRate);
            for (int i = 0; i < data.Length; i++)
            {
                int k = i % channels;
                y[k] += a * (data[i] - y[k]);
                data[i] = y[k];
            }
        }
    }

    public class AudioListener : Behaviour { }
}
