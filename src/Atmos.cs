/*
 * Gently tints ambient light and fog toward a mood when the night modifier is Blood Moon, Blackout
 * or Fog, or when it is winter. Tick is called repeatedly and ramps a shared blend factor toward
 * 1, then at most every 0.2 s pushes overrides into the environment director, mixing the live
 * colours toward the mood by that factor. Reset and OnLive set the blend back to 0 and clear the
 * captured fog distance, so the effect fades in again. Nothing is applied once every extraction
 * point is complete.
 */
using UnityEngine;

namespace NoiteProfunda
{
    // Subtle mood polish.  Everything here only BLENDS a little toward a mood, so the run stays readable.
    internal static class Atmos
    {
        static float nextApply;
        static float blend;

        internal static void Reset()
        {
            fogEnd = -1f;
            blend = 0f;
        }

        internal static void OnLive()
        {
            fogEnd = -1f;
            blend = 0f;   // fade back in instead of snapping
        }

        internal static void Tick()
        {
            if (!Cfg.AtmosOn) return;
            var ed = EnvironmentDirector.Instance;
            if (ed == null || !ed.SetupDone) return;
            var rd = RoundDirector.instance;
            if (rd != null && rd.allExtractionPointsCompleted) return;       // leave the final ascent vivid

            float now = Time.time;
            // The blend rises by deltaTime/6 per call, so from 0 it reaches 1 after about six
            // seconds, and it keeps rising between the throttled applies.
            blend = Mathf.MoveTowards(blend, 1f, Time.deltaTime / 6f);
            if (now < nextApply) return;
            nextApply = now + 0.2f;

            var mod = Night.Mod;
            bool winter = Seasonal.IsWinter;
            // Any other night modifier outside winter leaves the environment untouched.
            if (mod != NightMod.BloodMoon && mod != NightMod.Blackout && mod != NightMod.Fog && !winter) return;

            // ambient — blend a little toward a mood colour, over the live colour
            var live = CurrentAmbient(ed);
            Color target = live;
            switch (mod)
            {
                case NightMod.Blackout:  target = live * 0.45f; break;
                case NightMod.Fog:       target = Color.Lerp(live, new Color(0.16f, 0.17f, 0.19f), 0.25f); break;
                // Blood Moon lifts red and halves the others, e.g. 0.2, 0.2, 0.2 becomes 0.285,
                // 0.11, 0.11.
                case NightMod.BloodMoon: target = new Color(live.r * 1.25f + 0.035f, live.g * 0.55f, live.b * 0.55f, live.a); break;
            }
            // The cool winter tint is skipped under Blood Moon so that the red cast stays.
            if (winter && mod != NightMod.BloodMoon)
                target = new Color(target.r * 0.93f, target.g * 0.98f, target.b * 1.12f, target.a);
            ed.OverrideAmbientColor(Color.Lerp(live, target, blend), 0.5f);

            // fog — pull the band in gently
            if (mod == NightMod.Fog || mod == NightMod.BloodMoon)
            {
                // The fog end is captured once per reset and floored at 8, so later calls blend
                // from the original distance rather than from the one already overridden.
                if (fogEnd < 0f) fogEnd = Mathf.Max(8f, ed.FogEndDistance);
                Color fog = ed.FogColor;
                if (mod == NightMod.Fog)
                {
                    // A captured end of 30 gives 16.5; 40 gives 22, clamped to 18; 10 gives 5.5,
                    // raised to 11.
                    float end = Mathf.Clamp(fogEnd * 0.55f, 11f, 18f);   // never a wall on your nose
                    end = Mathf.Lerp(fogEnd, end, blend);
                    ed.OverrideFogDistance(new Vector2(Mathf.Lerp(ed.FogStartDistance, 1.5f, blend), end), 0.5f);
                    ed.OverrideFogColor(Color.Lerp(fog, new Color(0.12f, 0.125f, 0.14f), 0.6f * blend), 0.5f);
                    // The far clip plane stays 2 units past the fog end.
                    ed.FarClipPlaneOverride(end + 2f, 0.5f);
                }
                else
                {
                    ed.OverrideFogColor(Color.Lerp(fog, new Color(0.22f, 0.02f, 0.02f), 0.55f * blend), 0.5f);
                }
            }
        }

        static float fogEnd = -1f;

        static Color CurrentAmbient(EnvironmentDirector ed)
        {
            float d = 0f;
            // A missing or throwing curve leaves d at 0, which returns the plain ambient colour.
            try { if (ed.DarkAdaptationCurve != null) d = ed.DarkAdaptationCurve.Evaluate(ed.DarkAdaptationLerp); }
            catch { }
            return Color.Lerp(ed.AmbientColor, ed.AmbientColorAdaptation, d);
        }
    }
}
