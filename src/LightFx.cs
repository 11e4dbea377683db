/*
 * Tick sets the flashlight multiplier and, during a blackout, dims level lights once and then
 * re-caps them. LateTick animates the lamps that FlickerAround registered. The active list and the
 * activeIds set change together, so each lamp has at most one flicker, and the blackout cap skips
 * lamps that are flickering. Reset restores every flickering lamp and clears this state, while
 * OnLive only rearms the one-time dimming. IsDark reads the same lamp list to judge whether a
 * point is lit.
 */
using System.Collections.Generic;
using HarmonyLib;
using UnityEngine;

namespace NoiteProfunda
{
    // No bloqueio o mod escurece os pontos de luz do nivel uma vez e, a cada meio
    // segundo, devolve ao valor registrado o que o jogo tiver reacendido acima dele.
    // Tambem pisca lampadas perto de um ponto e a lanterna do jogador.
    internal static class LightFx
    {
        /// <summary>
        /// Dims level lights in a blackout; it is also the halo cutoff and the floor of the gentle
        /// flicker.
        /// </summary>
        private const float BlackoutFactor = 0.3f;
        private static readonly List<Flick> active = new List<Flick>();
        private static readonly HashSet<int> activeIds = new HashSet<int>();
        internal static float FlashlightMul = 1f;
        private static float flashUntil;
        private static float flashSeed;
        private static bool blackoutApplied;
        /// <summary>
        /// Time of the next blackout re-cap, half a second after the previous one.
        /// </summary>
        private static float nextClamp;

        internal static void Reset()
        {
            // Lamps that are mid-flicker get their captured intensity back before the lists are
            // emptied.
            for (int i = 0; i < active.Count; i++) Restore(active[i]);
            active.Clear();
            activeIds.Clear();
            FlashlightMul = 1f;
            flashUntil = 0f;
            blackoutApplied = false;
        }

        internal static void OnLive()
        {
            // Nova partida: o escurecimento volta a ser aplicado.
            blackoutApplied = false;
        }

        internal static void FlashlightFlicker(float duration)
        {
            // Max only extends a running flicker and never shortens it; the new seed picks a
            // different stretch of noise.
            flashUntil = Mathf.Max(flashUntil, Time.time + duration);
            flashSeed = Random.Range(0f, 100f);
        }

        internal static void Tick()
        {
            float now = Time.time;
            if (now < flashUntil && Night.Live)
            {
                // Gentle mode samples slowly and lerps between 0.35 and 1. Otherwise it samples
                // fast and snaps to three levels, so n = 0.4 gives 0.35 and n = 0.2 gives 0.02.
                float n = Mathf.PerlinNoise(flashSeed, now * (Cfg.Gentle ? 3f : 22f));
                FlashlightMul = Cfg.Gentle
                    ? Mathf.Lerp(0.35f, 1f, n)
                    : (n > 0.5f ? 1f : (n > 0.35f ? 0.35f : 0.02f));
            }
            else FlashlightMul = 1f;

            // Bloqueio: aplicamos o escuro uma vez a partir do que a lista guarda, e nas
            // proximas passagens so ajustamos o que ficou maior que o registrado.
            if (Night.Live && Night.Mod == NightMod.Blackout)
            {
                LightManager lm = LightManager.instance;
                if (lm != null && lm.setup)
                {
                    if (!blackoutApplied) ApplyBlackout(lm);
                    if (now >= nextClamp)
                    {
                        nextClamp = now + 0.5f;
                        ClampToOriginal(lm);
                    }
                }
            }
        }

        private static void ApplyBlackout(LightManager lm)
        {
            // Set first, so the multiply below happens once per match; running it again would
            // compound the 0.3 factor.
            blackoutApplied = true;
            float now = Time.time;
            for (int i = 0; i < lm.propLights.Count; i++)
            {
                PropLight pl = lm.propLights[i];
                if (pl == null || pl.turnedOff || !pl.levelLight) continue;
                // Scaling originalIntensity makes the dimmed value the cap ClampToOriginal
                // enforces and the base IsDark sums; for example, 2 becomes 0.6.
                pl.originalIntensity *= BlackoutFactor;
                // A light still fading keeps its live value, because only its stored original is
                // dimmed.
                if (pl.lightComponent != null && now > pl.fadeEndTime)
                    pl.lightComponent.intensity *= BlackoutFactor;
            }
            if (lm.propEmissions != null)
                for (int i = 0; i < lm.propEmissions.Count; i++)
                {
                    PropLightEmission pe = lm.propEmissions[i];
                    if (pe == null || pe.turnedOff || !pe.levelLight || pe.material == null) continue;
                    // Emissive materials dim to 35%, and the colour is written straight away
                    // because only the stored value was changed.
                    pe.originalEmission *= 0.35f;
                    try { pe.material.SetColor("_EmissionColor", pe.originalEmission); } catch { }
                }
        }

        private static void ClampToOriginal(LightManager lm)
        {
            float now = Time.time;
            for (int i = 0; i < lm.propLights.Count; i++)
            {
                PropLight pl = lm.propLights[i];
                // Lamps that are fading or have a PropLightFlickering component are also left
                // alone.
                if (pl == null || pl.turnedOff || pl.lightComponent == null || now <= pl.fadeEndTime) continue;
                // Luz que esta piscando no momento tem brilho calculado a cada quadro.
                if (activeIds.Contains(pl.GetInstanceID())) continue;
                if (pl.propLightFlickering != null) continue;
                // A 5% margin tolerates drift: with an original of 0.6, an intensity of 0.62 is
                // kept and 0.9 is set back to 0.6.
                if (pl.lightComponent.intensity > pl.originalIntensity * 1.05f)
                    pl.lightComponent.intensity = pl.originalIntensity;
            }
        }

        /// <summary>
        /// BaseI is the intensity when the flicker began and is what Restore writes back. HaloWas
        /// records whether the halo was lit, so only halos that were on get toggled.
        /// </summary>
        private sealed class Flick
        {
            public PropLight Pl;
            public float Start, End, BaseI, Seed;
            public bool Blackout, HaloWas;
        }

        // Pisca as lampadas perto de um ponto, como se o barulho as assustasse. O som
        // toca na primeira lampada atingida. Sem blackout o brilho oscila; com blackout
        // cada lampada desliga de uma vez e religa de repente ao acabar.
        internal static int FlickerAround(Vector3 center, float radius, float duration,
            bool blackout, int max = 14, bool sound = true)
        {
            LightManager lm = LightManager.instance;
            if (lm == null || lm.propLights == null) return 0;
            // Gentle mode shortens blackout flickers to 60% of the requested time.
            if (Cfg.Gentle && blackout) duration *= 0.6f;
            float now = Time.time, r2 = radius * radius;
            int n = 0;
            Vector3 at = center;
            // Lamps are taken in list order, not nearest first, until max is reached; comparing
            // squared distances avoids a square root.
            for (int i = 0; i < lm.propLights.Count && n < max; i++)
            {
                PropLight pl = lm.propLights[i];
                if (pl == null || pl.turnedOff || pl.lightComponent == null) continue;
                if (!pl.gameObject.activeInHierarchy) continue;
                if (pl.propLightFlickering != null) continue; // ja esta piscando normalmente
                if (now <= pl.fadeEndTime) continue;          // terminando de apagar
                int id = pl.GetInstanceID();
                if (activeIds.Contains(id)) continue;
                if ((pl.transform.position - center).sqrMagnitude > r2) continue;
                // Each lamp's end is jittered to 0.75–1.2 times the duration, so a group does not
                // relight together.
                Flick f = new Flick
                {
                    Pl = pl, Start = now, End = now + duration * Random.Range(0.75f, 1.2f),
                    BaseI = pl.lightComponent.intensity, Seed = Random.Range(0f, 100f),
                    Blackout = blackout,
                    HaloWas = pl.hasHalo && pl.halo != null && pl.halo.enabled
                };
                // The sound plays only when n > 0, so center is never its actual position.
                if (n == 0) at = pl.transform.position;
                active.Add(f);
                activeIds.Add(id);
                n++;
            }
            if (n > 0 && sound && lm.lampFlickerSound != null)
            {
                try { lm.lampFlickerSound.Play(at, 1f, 1f, 1f, 1f); } catch { }
            }
            return n;
        }

        internal static void LateTick()
        {
            if (active.Count == 0) return;
            float now = Time.time;
            bool gentle = Cfg.Gentle;
            // Walks backward so RemoveAt does not skip the next entry.
            for (int i = active.Count - 1; i >= 0; i--)
            {
                Flick f = active[i];
                PropLight pl = f.Pl;
                // A lamp that is gone, switched off, or has started a fade since the flicker began
                // is dropped without Restore.
                if (pl == null || pl.lightComponent == null || pl.turnedOff ||
                    (now <= pl.fadeEndTime && pl.fadeEndTime > f.Start))
                {
                    if (pl != null) activeIds.Remove(pl.GetInstanceID());
                    active.RemoveAt(i); continue;
                }
                if (now >= f.End) { Restore(f); activeIds.Remove(pl.GetInstanceID()); active.RemoveAt(i); continue; }
                float mult;
                if (f.Blackout)
                {
                    // Apaga de uma vez, mantem o escuro e religa de repente perto do fim.
                    float since = now - f.Start, span = f.End - f.Start;
                    // off falls from 1 to 0 over 0.35 s, and on rises from 0 to 1 over the last
                    // 0.9 s. With a 3 s span, 0.1 s gives 0.71, 1.5 s gives 0 and 2.55 s gives
                    // 0.5.
                    float off = Mathf.Clamp01(1f - since / 0.35f);
                    float on = Mathf.Clamp01((since - (span - 0.9f)) / 0.9f);
                    mult = Mathf.Max(off, on);
                    // Outside gentle mode the relight stutters down to 20% whenever the noise is
                    // below 0.4.
                    if (!gentle && on > 0f && on < 1f)
                        if (Mathf.PerlinNoise(f.Seed, now * 20f) < 0.4f) mult *= 0.2f;
                }
                else
                {
                    if (gentle) mult = Mathf.Lerp(BlackoutFactor, 1f, Mathf.PerlinNoise(f.Seed, now * 2.5f));
                    else
                    {
                        float n = Mathf.PerlinNoise(f.Seed, now * 17f);
                        // Full brightness above 0.48, 0.4 between 0.38 and 0.48, and nearly off
                        // below that.
                        mult = n > 0.48f ? 1f : (n > 0.38f ? 0.4f : 0.03f);
                    }
                }
                pl.lightComponent.intensity = f.BaseI * mult;
                // The halo shows only while the lamp is above 30% of its brightness at the start.
                if (pl.hasHalo && pl.halo != null && f.HaloWas) pl.halo.enabled = mult > BlackoutFactor;
            }
        }

        private static void Restore(Flick f)
        {
            try
            {
                PropLight pl = f.Pl;
                if (pl == null || pl.lightComponent == null || pl.turnedOff) return;
                pl.lightComponent.intensity = f.BaseI;
                if (pl.hasHalo && pl.halo != null && f.HaloWas) pl.halo.enabled = true;
            }
            catch { }
        }

        // Soma a luz que chega a este ponto a partir da potencia original de cada
        // lampada acesa. Lampadas apagadas nao contam.
        internal static bool IsDark(Vector3 pos)
        {
            LightManager lm = LightManager.instance;
            if (lm == null || lm.propLights == null) return false;
            float sum = 0f;
            for (int i = 0; i < lm.propLights.Count; i++)
            {
                PropLight pl = lm.propLights[i];
                if (pl == null || pl.turnedOff || pl.lightComponent == null) continue;
                float range = pl.lightComponent.range;
                if (range <= 0.1f) continue;
                float dist = Vector3.Distance(pl.transform.position, pos);
                if (dist >= range) continue;
                float t = 1f - dist / range;
                // Falloff is quadratic from each lamp's original intensity. A lamp of 1 at half
                // its range adds 0.25, leaving the point dark; at 0.4 of its range it adds 0.36,
                // passing 0.35, so the point is lit.
                sum += pl.originalIntensity * t * t;
                if (sum > 0.35f) return false;
            }
            return true;
        }
    }
}
