/*
 * The mod's own sounds and the creature sounds borrowed from the level. Boom, Knock, Breath,
 * Static, Scrape, Heartbeat, Drone and MenuPulse are synthesized in code on first use, mono, from a
 * fixed seed per sound, so every run hears the same ones. Play2D and Play3D play a clip once on a
 * temporary object that destroys itself after the clip's length over pitch, routed to SfxGroup.
 * HarvestTick looks at the spawned enemies' audio sources every 2 s: their distinct clips become
 * the creature sounds and the first mixer group found becomes SfxGroup. ResetLevel forgets the
 * creature sounds, which belong to the last level's enemies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace NoiteProfunda;

// Sons do mod: feitos em codigo (nada de arquivo), mais os sons das criaturas do nivel.
internal static class Sfx
{
    /// <summary>
    /// The game's sound-effects group, null until HarvestTick finds one on an enemy's source.
    /// </summary>
    internal static AudioMixerGroup SfxGroup;

    private static readonly List<AudioClip> creatures = new List<AudioClip>();
    private static float nextHarvest;

    private static readonly string[] names = { "Boom", "Knock", "Breath", "Static", "Scrape", "Heartbeat", "Drone", "MenuPulse" };
    // Heartbeat (1 s) and Drone (4 s) are loops: the beat has died out by the end, and every drone
    // partial makes whole cycles in 4 s.
    private static readonly float[] lengths = { 2.6f, 0.35f, 1.8f, 1.2f, 1.6f, 1f, 4f, 1.4f };
    private static readonly AudioClip[] made = new AudioClip[8];

    internal static AudioClip Boom => Get(0);
    internal static AudioClip Knock => Get(1);
    internal static AudioClip Breath => Get(2);
    internal static AudioClip Static => Get(3);
    internal static AudioClip Scrape => Get(4);
    internal static AudioClip Heartbeat => Get(5);
    internal static AudioClip Drone => Get(6);
    internal static AudioClip MenuPulse => Get(7);

    internal static int CreatureCount => creatures.Count;

    internal static AudioClip RandomCreature()
    {
        creatures.RemoveAll(c => c == null);
        return creatures.Count == 0 ? null : creatures[Random.Range(0, creatures.Count)];
    }

    // The engine's null rule rebuilds a clip that was destroyed.
    private static AudioClip Get(int k)
    {
        if (made[k] == null)
        {
            try { made[k] = Build(k); }
            catch (Exception e) { Safe.Report("sfx.build", e); }
        }
        return made[k];
    }

    private static float Sin(float hz, float t) => Mathf.Sin(2f * Mathf.PI * hz * t);

    private static AudioClip Build(int k)
    {
        const int rate = 44100;
        int n = (int)(lengths[k] * rate);
        float[] d = new float[n];
        System.Random rng = new System.Random(7100 + k);
        // lp/lp2 are one-pole low-passes over the noise; ph is a running phase; lvl a stepped level.
        float lp = 0f, lp2 = 0f, ph = 0f, lvl = 1f, peak = 0f;
        for (int i = 0; i < n; i++)
        {
            float t = i / (float)rate;
            float w = (float)(rng.NextDouble() * 2.0 - 1.0);
            float s;
            switch (k)
            {
                case 0: // estrondo: seno caindo de 70 a 28 Hz com ronco grave, cauda longa
                    ph += 2f * Mathf.PI * (28f + 42f * Mathf.Exp(-t * 3f)) / rate;
                    lp += (w - lp) * 0.015f;
                    s = (Mathf.Sin(ph) + lp * 4f) * (1f - Mathf.Exp(-t * 80f)) * Mathf.Exp(-t * 1.7f);
                    break;
                case 1: // batida na madeira: ressonancias de 190 e 460 Hz com um estalo
                    s = (Sin(190f, t) + 0.5f * Sin(460f, t) + 0.2f * Sin(1020f, t)) * Mathf.Exp(-t * 32f)
                        + w * Mathf.Exp(-t * 500f);
                    break;
                case 2: // respiracao: chiado em banda, inspira e expira
                    lp += (w - lp) * 0.2f; lp2 += (lp - lp2) * 0.05f;
                    s = (lp - lp2) * Mathf.Pow(Mathf.Abs(Mathf.Sin(Mathf.PI * t / 0.9f)), 1.5f)
                        * (t < 0.9f ? 0.7f : 1f);
                    break;
                case 3: // estatica de radio: ruido com nivel saltando a cada 40 ms e estalos
                    if (i % (rate / 25) == 0) lvl = 0.25f + (float)rng.NextDouble() * 0.75f;
                    s = w * lvl * 0.6f + (rng.NextDouble() < 0.003 ? Mathf.Sign(w) : 0f);
                    break;
                case 4: // raspar em metal: parciais inarmonicas moduladas por atrito aspero
                    lp += (w - lp) * 0.004f;
                    s = (Sin(523f, t) + 0.7f * Sin(1187f, t) + 0.5f * Sin(2213f, t) + 0.3f * Sin(3371f, t) + 0.4f * w)
                        * (0.2f + Mathf.Abs(lp) * 12f) * Mathf.Sin(Mathf.PI * t / 1.6f);
                    break;
                case 5: // coracao: tum-tum (0 e 0.3 s) num laco de 1 s
                    s = Beat(t) + 0.7f * Beat(t - 0.3f);
                    break;
                case 6: // zumbido grave em laco: 55, 55.25, 82.5 e 110.5 Hz fecham ciclos em 4 s
                    s = (0.5f * Sin(55f, t) + 0.35f * Sin(55.25f, t) + 0.25f * Sin(82.5f, t) + 0.1f * Sin(110.5f, t))
                        * (0.75f + 0.25f * Sin(0.25f, t));
                    break;
                default: // pulso do menu: 42 Hz com a oitava, ataque rapido e queda lenta
                    s = (Sin(42f, t) + 0.4f * Sin(84f, t)) * (1f - Mathf.Exp(-t * 40f)) * Mathf.Exp(-t * 3f);
                    break;
            }
            d[i] = s;
            peak = Mathf.Max(peak, Mathf.Abs(s));
        }
        // Normalized to a 0.9 peak, so every sound has the same headroom.
        float g = peak > 0f ? 0.9f / peak : 0f;
        for (int i = 0; i < n; i++) d[i] *= g;
        AudioClip c = AudioClip.Create("NoiteProfunda." + names[k], n, 1, rate, false);
        c.SetData(d, 0);
        c.hideFlags = HideFlags.DontUnloadUnusedAsset;
        return c;
    }

    private static float Beat(float x) =>
        x < 0f ? 0f : Mathf.Sin(2f * Mathf.PI * 48f * x) * Mathf.Exp(-x * 18f) * Mathf.Min(1f, x * 200f);

    internal static void Play2D(AudioClip clip, float vol, float pitch) => Play(clip, Vector3.zero, false, vol, pitch, 1f);

    internal static void Play3D(AudioClip clip, Vector3 pos, float vol, float pitch, float range = 1f) => Play(clip, pos, true, vol, pitch, range);

    private static void Play(AudioClip clip, Vector3 pos, bool spatial, float vol, float pitch, float range)
    {
        if (clip == null) return;
        GameObject go = null;
        try
        {
            go = new GameObject("NoiteProfunda.Sfx");
            go.transform.position = pos;
            AudioSource src = go.AddComponent<AudioSource>();
            src.playOnAwake = false;
            src.clip = clip;
            src.spatialBlend = spatial ? 1f : 0f;
            src.dopplerLevel = 0f;
            src.rolloffMode = AudioRolloffMode.Linear;
            // range 1 is heard from 3 m at full volume out to 30 m; 0.5 is a breath at the ear.
            src.minDistance = 3f * range;
            src.maxDistance = 30f * range;
            src.volume = Mathf.Clamp01(vol);
            src.pitch = Mathf.Clamp(pitch, 0.3f, 3f);
            src.outputAudioMixerGroup = SfxGroup;
            src.Play();
            Object.Destroy(go, clip.length / src.pitch + 0.1f);
        }
        catch (Exception e)
        {
            Safe.Report("sfx.play", e);
            if (go != null) Object.Destroy(go);
        }
    }

    // Sons das criaturas do nivel: os clipes distintos das fontes dos inimigos.
    internal static void HarvestTick()
    {
        float now = Time.time;
        if (now < nextHarvest) return;
        nextHarvest = now + 2f;
        EnemyDirector ed = EnemyDirector.instance;
        if (ed == null || ed.enemiesSpawned == null) return;
        foreach (EnemyParent ep in ed.enemiesSpawned)
        {
            // The enemy sits under its parent, so the parent's children carry every source.
            if (ep != null) Harvest(ep);
        }
    }

    private static void Harvest(Component c)
    {
        foreach (AudioSource s in c.GetComponentsInChildren<AudioSource>())
        {
            if (s == null) continue;
            if (s.clip != null && !creatures.Contains(s.clip)) creatures.Add(s.clip);
            if (SfxGroup == null && s.outputAudioMixerGroup != null) SfxGroup = s.outputAudioMixerGroup;
        }
    }

    internal static void ResetLevel()
    {
        creatures.Clear();
        nextHarvest = 0f;
    }
}
