/*
 * Runs every per-frame system in a fixed order from one MonoBehaviour, each in its own try/catch
 * so a failing system is reported and skipped for that frame without stopping the rest.
 */
using UnityEngine;

namespace NoiteProfunda;

/// <summary>Our single Update driver. Night first, the in-level systems only while a night is live, overlay
/// last so its full-screen fades cover what the others did this frame.</summary>
internal class Runner : MonoBehaviour
{
    internal static Runner I;
    private void Awake() { I = this; }

    private void Update()
    {
        // Night ticks first so the Night.Live check below reflects this frame's state.
        try { Night.Tick(); } catch (System.Exception e) { Safe.Report("night", e); }
        try { MenuFx.Tick(); } catch (System.Exception e) { Safe.Report("menu", e); }
        try { Net.Ensure(); } catch (System.Exception e) { Safe.Report("net", e); }
        try { Voices.Tick(); } catch (System.Exception e) { Safe.Report("voices", e); }
        // These systems run only while a night is live; the others run in the menu as well.
        if (Night.Live)
        {
            try { Pacing.Tick(); } catch (System.Exception e) { Safe.Report("pacing", e); }
            try { Hunter.Tick(); } catch (System.Exception e) { Safe.Report("hunter", e); }
            try { Horror.Tick(); } catch (System.Exception e) { Safe.Report("horror", e); }
            try { Phantom.Tick(); } catch (System.Exception e) { Safe.Report("phantom", e); }
            try { Mimics.Tick(); } catch (System.Exception e) { Safe.Report("mimics", e); }
            try { Atmos.Tick(); } catch (System.Exception e) { Safe.Report("atmos", e); }
            try { Calls.Tick(); } catch (System.Exception e) { Safe.Report("calls", e); }
            try { Hearing.Tick(); } catch (System.Exception e) { Safe.Report("hearing", e); }
        }
        try { Whisper.Tick(); } catch (System.Exception e) { Safe.Report("whisper", e); }
        try { LightFx.Tick(); } catch (System.Exception e) { Safe.Report("lights", e); }
        // Overlay comes last so its full-screen layers draw over what the earlier systems did this
        // frame.
        try { Overlay.Tick(); } catch (System.Exception e) { Safe.Report("overlay", e); }
    }

    /// <summary>Light effects that must run after every Update of the frame.</summary>
    private void LateUpdate()
    {
        // LateUpdate runs after every Update of the frame, including other components' Updates.
        try { LightFx.LateTick(); } catch (System.Exception e) { Safe.Report("lightsLate", e); }
    }
}
