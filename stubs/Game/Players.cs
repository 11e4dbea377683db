/*
 * Stand-in for the host game's players: the avatar and its parts (health, voice chat, vision
 * target, grabber), the flashlight, and the game's text-to-speech voice and text preparation. The
 * avatar finds its parts among its children; the voice chat may live on its own object (set
 * voiceChat). The voice chat measures for real what its AudioSource plays.
 */
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Audio;

public class PlayerAvatar : MonoBehaviourPun
{
    /// <summary>The local player: the first avatar built, unless the host sets another.</summary>
    public static PlayerAvatar instance;
    public string playerName = "";
    public bool isDisabled, deadSet, isSprinting, isCrouching, isCrawling;
    /// <summary>Enemies do not see this player while it is above 0; it counts down.</summary>
    public float enemyVisionFreezeTimer;
    PlayerVoiceChat voice;

    public PlayerHealth playerHealth => GetComponentInChildren<PlayerHealth>();
    public RoomVolumeCheck RoomVolumeCheck => GetComponentInChildren<RoomVolumeCheck>();
    public PlayerVisionTarget PlayerVisionTarget => GetComponentInChildren<PlayerVisionTarget>();
    public PhysGrabber physGrabber => GetComponentInChildren<PhysGrabber>();
    public PlayerVoiceChat voiceChat { get => voice != null ? voice : GetComponentInChildren<PlayerVoiceChat>(); set => voice = value; }

    void Awake() { if (instance == null) instance = this; }
    void OnDestroy() { if (instance == this) instance = null; }
    void Update() { enemyVisionFreezeTimer = Mathf.Max(0f, enemyVisionFreezeTimer - Time.deltaTime); }
}

public class PlayerHealth : MonoBehaviour
{
    public int health = 100, maxHealth = 100;
}

/// <summary>The head the enemies look at.</summary>
public class PlayerVisionTarget : MonoBehaviour
{
    public Transform VisionTransform;
}

/// <summary>A player's voice: the host makes the player speak by playing a clip on the AudioSource of
/// this object (added in Awake if missing).</summary>
public class PlayerVoiceChat : MonoBehaviour
{
    /// <summary>Loudness (RMS) of the voice this frame, 0 while silent.</summary>
    public float clipLoudnessNoTTS;
    public AudioMixerGroup mixerMicrophoneSound;
    /// <summary>Written on the audio thread (a float write is atomic), read in Update.</summary>
    float blockRms;

    void Awake() { if (GetComponent<AudioSource>() == null) gameObject.AddComponent<AudioSource>().playOnAwake = false; }

    void OnAudioFilterRead(float[] data, int channels)
    {
        double sum = 0;
        foreach (float x in data) sum += x * x;
        blockRms = data.Length > 0 ? (float)System.Math.Sqrt(sum / data.Length) : 0f;
    }

    void Update()
    {
        AudioSource src = GetComponent<AudioSource>();
        clipLoudnessNoTTS = src != null && src.isPlaying ? blockRms : 0f;
    }
}

public class PhysGrabber : MonoBehaviour
{
    public bool grabbed;
    public PhysGrabObject grabbedPhysGrabObject;

    /// <summary>Host: this player takes hold of o.</summary>
    public void Grab(PhysGrabObject o)
    {
        Release();
        grabbed = true;
        grabbedPhysGrabObject = o;
        o.playerGrabbing.Add(this);
    }

    public void Release()
    {
        if (grabbedPhysGrabObject != null) grabbedPhysGrabObject.playerGrabbing.Remove(this);
        grabbed = false;
        grabbedPhysGrabObject = null;
    }
}

public class FlashlightController : MonoBehaviour
{
    public static FlashlightController Instance;
    /// <summary>The lamp (a Light among the children unless set).</summary>
    public Light spotlight;
    public float baseIntensity = 1f;

    void Awake() { Instance = this; }
    void OnDestroy() { if (Instance == this) Instance = null; }

    /// <summary>Sets the lamp to its base intensity every frame.</summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    void Update()
    {
        if (spotlight == null) spotlight = GetComponentInChildren<Light>();
        if (spotlight != null) spotlight.intensity = baseIntensity;
    }
}

/// <summary>The game's speaking voice (the "TTS" prefab: this, an AudioSource and an AudioLowPassLogic).</summary>
public class TTSVoice : MonoBehaviour
{
    public string lastText, lastLocale;
    public bool lastCrouch;

    /// <summary>Keeps the text and plays a made-up voice for it on the AudioSource: a 140 Hz buzz in
    /// syllables of 0.15 s, 0.07 s per character; crouching speaks low.</summary>
    public void TTSSpeakNow(string text, bool crouch, string localeCode)
    {
        lastText = text; lastCrouch = crouch; lastLocale = localeCode;
        AudioSource src = GetComponent<AudioSource>();
        if (src == null || string.IsNullOrEmpty(text)) return;
        const int rate = 22050;
        int n = (int)(rate * Mathf.Max(0.3f, text.Length * 0.07f));
        float amp = crouch ? 0.12f : 0.3f;
        float[] d = new float[n];
        for (int i = 0; i < n; i++)
        {
            float t = (float)i / rate;
            d[i] = ((t * 140f) % 1f * 2f - 1f) * Mathf.Abs(Mathf.Sin(t * Mathf.PI / 0.15f)) * amp;
        }
        AudioClip c = AudioClip.Create("TTS", n, 1, rate, false);
        c.SetData(d, 0);
        src.clip = c;
        src.Play();
    }

    /// <summary>Symbols the voice cannot say (_ * # ~ | ^) become spaces; the rest is unchanged.</summary>
    public string TranslateSpecialLetters(string text) => text == null ? null : Regex.Replace(text, @"[_*#~|^]", " ");
}

public static class TTSFormatting
{
    public enum Reading { Default, Literal }

    /// <summary>Default: rich-text tags removed, runs of whitespace made one space, trimmed.
    /// Literal: the text as given.</summary>
    public static string GetSpeechText(string text, string localeCode, Reading reading)
    {
        if (string.IsNullOrEmpty(text) || reading == Reading.Literal) return text;
        return Regex.Replace(Regex.Replace(text, "<[^>]*>", ""), @"\s+", " ").Trim();
    }
}
