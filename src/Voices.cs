/*
 * Records what each player says so a call can replay it later. A Tap on each player's voice-chat
 * object copies the samples its AudioSource plays, on the audio thread and under a lock, into a
 * 6 s ring. Tick, every frame, follows each player's loudness: a stretch of speech of at least
 * 0.6 s that ends in 0.35 s of quiet, or reaches 4 s, is cut from the ring into a Clip for that
 * player's actor number, and only the newest four per actor are kept. Has, Take and Mine hand the
 * clips out; GroupOf, TtsGroup and TtsPrefab find the game's voice routing and TTS prefab.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace NoiteProfunda;

// Vozes gravadas dos jogadores, para as chamadas.
internal static class Voices
{
    internal sealed class Clip
    {
        internal AudioClip Audio;
        internal float BusyUntil;
        internal int Actor;
        internal float At;       // Time.time do corte
    }

    // Copia o que a fonte de voz toca. Roda na thread de audio: so copia, sob a trava.
    private sealed class Tap : MonoBehaviour
    {
        internal readonly object Gate = new object();
        internal float[] Ring;
        internal long Written;   // total de amostras mono ja escritas

        private void OnAudioFilterRead(float[] data, int channels)
        {
            lock (Gate)
            {
                if (Ring == null || channels <= 0) return;
                for (int i = 0; i + channels <= data.Length; i += channels)
                {
                    float s = 0f;
                    for (int c = 0; c < channels; c++) s += data[i + c];
                    Ring[Written++ % Ring.Length] = s / channels;
                }
            }
        }
    }

    private sealed class Track
    {
        internal Tap Tap;
        internal int Rate;
        internal bool Talking;
        internal float Start, Last;
        internal long From, To;
    }

    private const float Loud = 0.012f, MinLen = 0.6f, Quiet = 0.35f, MaxLen = 4f;
    private const int Keep = 4;
    private static readonly Dictionary<int, Track> tracks = new Dictionary<int, Track>();
    private static readonly List<Clip> clips = new List<Clip>();
    private static GameObject ttsPrefab;

    internal static void Tick()
    {
        List<PlayerAvatar> players = U.Players;
        if (players == null) return;
        float now = Time.time;
        for (int i = 0; i < players.Count; i++)
        {
            PlayerAvatar p = players[i];
            PlayerVoiceChat vc = p != null ? p.voiceChat : null;
            int actor = Calls.Actor(p);
            if (vc == null || actor <= 0) continue;
            Track t;
            if (!tracks.TryGetValue(actor, out t) || t.Tap == null) tracks[actor] = t = NewTrack(vc);
            long w;
            lock (t.Tap.Gate) w = t.Tap.Written;
            if (Hearing.Loudness(p) > Loud)
            {
                // A tenth of a second before the first loud frame, so the onset is kept.
                if (!t.Talking) { t.Talking = true; t.Start = now; t.From = w - t.Rate / 10; }
                t.Last = now;
                t.To = w;
                if (now - t.Start >= MaxLen) { t.Talking = false; Cut(t, actor, w); }
            }
            else if (t.Talking && now - t.Last >= Quiet)
            {
                t.Talking = false;
                // The tail runs a fifth of a second past the last loud frame.
                if (t.Last - t.Start >= MinLen) Cut(t, actor, System.Math.Min(w, t.To + t.Rate / 5));
            }
        }
    }

    private static Track NewTrack(PlayerVoiceChat vc)
    {
        Tap tap = vc.GetComponent<Tap>();
        if (tap == null) tap = vc.gameObject.AddComponent<Tap>();
        int rate = AudioSettings.outputSampleRate;
        lock (tap.Gate) { if (tap.Ring == null) tap.Ring = new float[rate * 6]; }
        return new Track { Tap = tap, Rate = rate };
    }

    private static void Cut(Track t, int actor, long to)
    {
        float[] buf;
        lock (t.Tap.Gate)
        {
            float[] ring = t.Tap.Ring;
            // Only what the ring still holds can be cut.
            long from = System.Math.Max(System.Math.Max(t.From, 0L), t.Tap.Written - ring.Length);
            if (to - from < t.Rate / 10) return;
            buf = new float[to - from];
            for (long i = from; i < to; i++) buf[i - from] = ring[i % ring.Length];
        }
        AudioClip a = AudioClip.Create("NoiteProfunda.Voz" + actor, buf.Length, 1, t.Rate, false);
        a.SetData(buf, 0);
        float now = Time.time;
        clips.Add(new Clip { Audio = a, Actor = actor, At = now });
        int n = 0;
        for (int i = clips.Count - 1; i >= 0; i--)
        {
            Clip c = clips[i];
            if (c.Actor != actor || ++n <= Keep) continue;
            clips.RemoveAt(i);
            // A clip still playing is destroyed only once it has finished.
            if (c.Audio != null) Object.Destroy(c.Audio, Mathf.Max(0f, c.BusyUntil - now));
        }
    }

    internal static bool Has(int actor)
    {
        foreach (Clip c in clips) if (c.Actor == actor && c.Audio != null) return true;
        return false;
    }

    internal static Clip Take(int actor)
    {
        float now = Time.time;
        List<Clip> free = clips.FindAll(c => c.Actor == actor && c.Audio != null && now >= c.BusyUntil);
        return free.Count == 0 ? null : free[Random.Range(0, free.Count)];
    }

    internal static Clip Mine(float maxAge)
    {
        int me = Calls.Actor(U.Local);
        if (me <= 0) return null;
        float now = Time.time;
        for (int i = clips.Count - 1; i >= 0; i--)
        {
            Clip c = clips[i];
            if (c.Actor == me && c.Audio != null && now - c.At <= maxAge && now >= c.BusyUntil) return c;
        }
        return null;
    }

    private static AudioMixerGroup GroupOf(PlayerAvatar p)
    {
        try
        {
            AudioSource src = p != null && p.voiceChat != null ? p.voiceChat.GetComponent<AudioSource>() : null;
            return src != null ? src.outputAudioMixerGroup : null;
        }
        catch { return null; }
    }

    internal static AudioMixerGroup GroupOf(int actor)
    {
        List<PlayerAvatar> players = U.Players;
        if (players == null || actor <= 0) return null;
        foreach (PlayerAvatar p in players)
            if (p != null && Calls.Actor(p) == actor) return GroupOf(p);
        return null;
    }

    internal static AudioMixerGroup TtsGroup()
    {
        List<PlayerAvatar> players = U.Players;
        if (players == null) return null;
        foreach (PlayerAvatar p in players)
        {
            AudioMixerGroup g = GroupOf(p);
            if (g != null) return g;
        }
        return null;
    }

    // Only a found prefab is kept, so a prefab that loads later is still found.
    internal static GameObject TtsPrefab()
    {
        if (ttsPrefab == null)
        {
            try { ttsPrefab = Resources.Load<GameObject>("TTS"); } catch { }
        }
        return ttsPrefab;
    }
}
