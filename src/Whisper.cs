/*
 * A whispered line spoken just behind the local player's head with the synthetic 3D voice of
 * Calls.Speak3D in its whisper voicing. One line at a time: while it plays, Busy holds for the
 * line's estimated length and Tick keeps its text up as the bottom caption. Group picks the mixer
 * group every synthetic voice plays through. Reset drops the line on a new level.
 */
using Strobotnik.Klattersynth;
using UnityEngine;
using UnityEngine.Audio;

namespace NoiteProfunda;

// Uma voz baixa, logo atras da sua cabeca.
internal static class Whisper
{
    // Voz grave, lenta e de alcance curto.
    private const int Freq = 88, MsPerFrame = 14, Flutter = 30;
    private static string line;
    private static float until;

    internal static bool Busy => line != null && Time.time < until;

    internal static AudioMixerGroup Group()
    {
        AudioMixerGroup g = Voices.TtsGroup();
        return g != null ? g : Sfx.SfxGroup;
    }

    internal static bool SayBehind(string text, float vol)
    {
        if (string.IsNullOrEmpty(text) || Busy) return false;
        PlayerAvatar me = U.Local;
        Camera cam = U.Cam;
        if (me == null || cam == null) return false;
        Vector3 fwd = cam.transform.forward;
        fwd.y = 0f;
        // Looking straight up or down leaves no flat forward; world forward stands in.
        fwd = fwd.sqrMagnitude > 0.0001f ? fwd.normalized : Vector3.forward;
        Vector3 at = U.Eye(me) - fwd;
        if (!Calls.Speak3D(text, at, null, Freq, SpeechSynth.VoicingSource.whisper, vol, 8f, MsPerFrame, Flutter)) return false;
        line = text;
        // The same estimate as Speak3D's lifetime for the line.
        until = Time.time + 2f + Tts.Units(text) * 0.0065f * MsPerFrame;
        return true;
    }

    // Todo frame, menu incluso: a legenda precisa ser reafirmada enquanto a fala dura.
    internal static void Tick()
    {
        if (line == null) return;
        if (Time.time >= until) { line = null; return; }
        Overlay.Caption(line, 0.9f, Txt.MissionFont);
    }

    internal static void Reset()
    {
        line = null;
        until = 0f;
    }
}
