/*
 * Stand-in for the speech synthesizer: Speech turns a text into a mono clip, six speech frames per
 * letter, each letter a syllable-shaped burst of a saw wave at the base frequency (natural, its
 * pitch wobbling by the flutter), of short pulses (impulse) or of soft noise (whisper), and plays
 * it on the GameObject's AudioSource. No phonemes are modelled.
 */
using System;
using UnityEngine;

namespace Strobotnik.Klattersynth
{
    public static class SpeechSynth
    {
        public enum VoicingSource { natural, impulse, whisper }
    }

    public class Speech : MonoBehaviour
    {
        public int voiceBaseFrequency = 220;
        public int msPerSpeechFrame = 10;
        /// <summary>Pitch wobble of the natural voice, in tenths of a percent.</summary>
        public int flutter = 10;
        /// <summary>Speed of the wobble; 1 gives three wobbles a second.</summary>
        public float flutterSpeed = 1f;

        /// <summary>The text shown for the last text spoken.</summary>
        public string LastDisplayText { get; private set; }

        /// <summary>Builds the clip for text and plays it. Only letters and digits count, so bracketsAsPhonemes
        /// changes nothing here: the phonemes inside brackets count as letters like any others.</summary>
        public void speak(int voiceBaseFrequency, SpeechSynth.VoicingSource voicingSource, string text, bool bracketsAsPhonemes, string displayText)
        {
            LastDisplayText = displayText;
            int letters = 0;
            foreach (char ch in text ?? "") if (char.IsLetterOrDigit(ch)) letters++;
            int rate = AudioSettings.outputSampleRate > 0 ? AudioSettings.outputSampleRate : 22050;
            int perLetter = Math.Max(1, (int)(6 * Math.Max(1, msPerSpeechFrame) / 1000f * rate));
            int n = Math.Max(1, letters) * perLetter;
            var data = new float[n];
            var rnd = new System.Random(text == null ? 0 : text.Length * 7919 + voiceBaseFrequency);
            double phase = 0; float noise = 0;
            for (int i = 0; i < n; i++)
            {
                float t = (float)i / rate;
                // Each letter rises and falls like a syllable; a text with no letters stays silent.
                float env = letters == 0 ? 0f : Mathf.Sin(Mathf.PI * (i % perLetter) / perLetter);
                double f = voiceBaseFrequency * (1 + flutter * 0.001 * Math.Sin(2 * Math.PI * flutterSpeed * 3 * t));
                phase += (voicingSource == SpeechSynth.VoicingSource.natural ? f : voiceBaseFrequency) / rate;
                phase -= Math.Floor(phase);
                float s;
                switch (voicingSource)
                {
                    case SpeechSynth.VoicingSource.natural: s = (float)(2 * phase - 1); break;
                    case SpeechSynth.VoicingSource.impulse: s = phase < 0.08 ? 1f - (float)phase / 0.08f : 0f; break;
                    default: noise += 0.3f * ((float)rnd.NextDouble() * 2f - 1f - noise); s = noise * 2f; break;
                }
                data[i] = 0.5f * env * s;
            }
            AudioClip clip = AudioClip.Create("Speech", n, 1, rate, false);
            clip.SetData(data, 0);
            AudioSource src = GetComponent<AudioSource>();
            if (src == null) return;
            src.clip = clip;
            src.Play();
        }
    }
}
