/*
 * Turns voice-chat loudness into creature attention, on the host in multiplayer. Tick runs every
 * 0.25 seconds. It updates a decaying score per player keyed by instance ID and calls
 * SetInvestigate at the eyes of loud players outside the truck, with a separate cooldown for each
 * player in shoutCd. On a 30 to 50 second timer it may call NoiseHunt, which picks its target from
 * those scores and steers one enemy through Hunter. Reset clears everything and stops hunts until
 * OnLive schedules the first one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NoiteProfunda
{
    // Hearing.
    //
    // Reads each player's voice-chat loudness (clipLoudnessNoTTS) and keeps a
    // decaying noise score per player. Two effects, host and multiplayer only:
    //   - a loud player draws SetInvestigate to where they stand, paced per
    //     player so it does not fire every tick.
    //   - while the pacing is pressing, the noisiest player can now and then
    //     have a creature sent toward them.
    internal static class Hearing
    {
        private static readonly Dictionary<int, float> noise = new Dictionary<int, float>();
        private static readonly Dictionary<int, float> shoutCd = new Dictionary<int, float>();
        private static float nextTick;
        /// <summary>
        /// MaxValue means no hunt runs until OnLive sets a real time.
        /// </summary>
        private static float nextHunt = float.MaxValue;

        internal static bool Active
        {
            get { return Night.Live && Cfg.CreaturesOn && U.IsHost && U.Multi; }
        }

        internal static void Reset()
        {
            noise.Clear();
            shoutCd.Clear();
            nextTick = 0f;
            nextHunt = float.MaxValue;
        }

        internal static void OnLive()
        {
            // The first hunt comes 50 to 80 seconds after the night goes live.
            nextHunt = Time.time + U.Rand(50f, 80f);
        }

        internal static float Loudness(PlayerAvatar p)
        {
            try
            {
                if (p == null) return 0f;
                PlayerVoiceChat vc = p.voiceChat;
                return vc != null ? vc.clipLoudnessNoTTS : 0f;
            }
            catch { return 0f; }
        }

        internal static void Tick()
        {
            if (!Active) return;
            float now = Time.time;
            if (now < nextTick) return;
            nextTick = now + 0.25f;

            EnemyDirector ed = EnemyDirector.instance;
            List<PlayerAvatar> list = U.Players;
            if (ed == null || list == null) return;

            const float logDecay = -0.01f;
            // decay is about 0.990 per tick; at four ticks a second, a score with no new noise
            // halves in roughly 17 seconds.
            float decay = Mathf.Exp(logDecay);
            for (int i = 0; i < list.Count; i++)
            {
                PlayerAvatar p = list[i];
                if (!U.Alive(p)) continue;
                int id = p.GetInstanceID();
                float loud = Loudness(p);
                bool inTruck = U.InTruck(p);

                float n = noise.TryGetValue(id, out float prev) ? prev : 0f;
                // Loudness above 0.02 adds 5 per unit, so 0.1 adds 0.4 per tick; inside the truck
                // the score only decays.
                n = n * decay + (inTruck ? 0f : Mathf.Max(0f, loud - 0.02f) * 0.25f * 20f);
                noise[id] = n;

                // The score is already updated, so the truck and Mercy skip only the investigate
                // call.
                if (inTruck || Pacing.Mercy) continue;
                if (loud < 0.085f) continue; // normal speech raises no one

                // A sustained loud voice keeps a creature's attention on it,
                // at most once every 2.5 seconds per player.
                float shoutNext;
                if (shoutCd.TryGetValue(id, out shoutNext) && now < shoutNext) continue;
                shoutCd[id] = now + 2.5f;

                // k maps loudness 0.085 to 0.205 onto 0 to 1; at 0.145, k is 0.5 and the base
                // radius is 10.5 before the Cfg.I factor and the cap of 14.
                float k = Mathf.Clamp01((loud - 0.085f) / 0.12f);
                float r = Mathf.Lerp(8f, 13f, k) * Mathf.Clamp(Cfg.I, 0.75f, 1.08f);
                // During the Calm phase the radius shrinks by 15 percent.
                if (Pacing.Phase == Phase.Calm) r *= 0.85f;
                try { ed.SetInvestigate(U.Eye(p), Mathf.Min(r, 14f), false); }
                catch (Exception e) { Safe.Report("hearing.shout", e); }
            }

            // The proactive hunt: one attempt every 30-50 seconds, and only when
            // the pacing is pressing.
            if (now >= nextHunt)
            {
                // The timer is reset whether or not the hunt runs, so a failed chance waits a full
                // interval.
                nextHunt = now + U.Rand(30f, 50f);
                // With Cfg.I at 1 the chance is one in two; at 2 or more it always passes.
                if (Pacing.Pressing && U.Chance(0.5f * Cfg.I))
                    NoiseHunt(ed, list);
            }
        }

        // Send a creature toward the noisiest active player. This is a nudge:
        // it goes to investigate a point near them, not to the player itself.
        private static void NoiseHunt(EnemyDirector ed, List<PlayerAvatar> list)
        {
            PlayerAvatar who = null;
            // Only scores above 4 qualify; the strict comparison keeps the earlier player on a
            // tie.
            float loudest = 4f;
            for (int i = 0; i < list.Count; i++)
            {
                PlayerAvatar p = list[i];
                float l;
                // Players below 35 percent health are never chosen.
                if (!U.Alive(p) || U.InTruck(p) || U.Health01(p) < 0.35f) continue;
                if (!noise.TryGetValue(p.GetInstanceID(), out l)) continue;
                if (l <= loudest) continue;
                loudest = l;
                who = p;
            }
            if (who == null || ed.enemiesSpawned == null) return;

            Vector3 at = who.transform.position;
            Enemy best = null;
            float bestD = 999f;
            for (int i = 0; i < ed.enemiesSpawned.Count; i++)
            {
                EnemyParent ep = ed.enemiesSpawned[i];
                if (ep == null || !ep.Spawned || ep.Enemy == null) continue;
                Enemy e = ep.Enemy;
                if (!Hunter.CanSteer(e)) continue;
                float d = Vector3.Distance(e.transform.position, at);
                if (d < 10f || d > 45f) continue; // one already essentially there is not a walk
                if (d < bestD) { bestD = d; best = e; }
            }
            if (best == null) return;

            // A random horizontal direction; a near-zero vector falls back to forward so
            // normalizing is defined.
            Vector3 dir = UnityEngine.Random.insideUnitSphere;
            dir.y = 0f;
            if (dir.sqrMagnitude < 0.01f) dir = Vector3.forward;
            // The target lies 2.5 to 6 units from the player, not on them.
            Vector3 want = at + dir.normalized * U.Rand(2.5f, 6f);
            Vector3 nav;
            // Snapped to the navmesh within 4 units, otherwise the raw point is used.
            Hunter.Investigate(best, U.NavPoint(want, 4f, out nav) ? nav : want);
            Horror.NotifyHunted(who);
            // The score drops to 40 percent, so 10 becomes 4, which no longer passes the threshold
            // of 4 at the next hunt.
            noise[who.GetInstanceID()] = loudest * 0.4f;
        }
    }
}
