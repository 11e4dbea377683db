/*
 * Keeps the audio source on a followed transform and, while muffling is on, eases its low-pass
 * cutoff toward 6500 Hz when U.Clear reports a clear line from U.Cam, or toward 1200 Hz otherwise.
 */
using UnityEngine;

namespace NoiteProfunda
{
    // Voice chat that reads as coming from a player: a low-pass filter that follows the speaker and muffles
    // the voice when the line of sight is blocked.  Zero message/gameplay effect.
    internal sealed class VoiceFx : MonoBehaviour
    {
        internal Transform Follow;
        internal bool Muffle = true;
        AudioLowPassFilter lp;
        float next, target = 6500f;

        void Awake() => lp = GetComponent<AudioLowPassFilter>();

        void Update()
        {
            try
            {
                if (Follow != null) transform.position = Follow.position;   // world space, so it has to follow
                if (!Muffle || lp == null) return;
                if (Time.time >= next)
                {
                    // The line check runs at most every 0.12 s.
                    next = Time.time + 0.12f;
                    var c = U.Cam;
                    if (c != null) target = U.Clear(c.transform.position, transform.position) ? 6500f : 1200f;
                }
                // Each frame closes 8×deltaTime of the gap, about 13% at 60 fps.
                lp.cutoffFrequency = Mathf.Lerp(lp.cutoffFrequency, target, Mathf.Clamp01(Time.deltaTime * 8f));
            }
            catch { }
        }
    }
}
