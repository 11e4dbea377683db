/*
 * Drives a looping Calm, BuildUp, Peak, Relax timer on the host and turns it into an Aggression
 * multiplier and a DriftChance for other systems, scaled by Cfg.I, the night number and the
 * modifier. Reset parks the curve with no end time, and OnLive starts it with a Calm phase. Every
 * half second, Tick scans the team's health: a player at a quarter of health or less opens a Mercy
 * window that forces Relax and caps Aggression, and a death that still leaves someone alive also
 * forces Relax. ForcePeak and ForceRelax let other systems jump the curve.
 */
using Photon.Pun;
using UnityEngine;

namespace NoiteProfunda
{
    // fases de uma noite: calmaria > tensao > pico > alivio
    internal enum Phase { Calm, BuildUp, Peak, Relax }

    // curva de tensao da noite: dita QUANDO as pressões de horror e a
    // atividade de criaturas sobem ou baixam, respeitando a onda de cada
    // modo e a mercy de vida baixa
    internal static class Pacing
    {
        internal static Phase Phase = Phase.Calm;
        internal static float Aggression = 1f;   // multiplicador de cadencia de criaturas
        internal static bool Mercy;
        /// <summary>
        /// phaseEnd stays at float.MaxValue after Reset, so no phase advances until OnLive sets a
        /// real end.
        /// </summary>
        private static float phaseStart, phaseEnd = float.MaxValue;
        private static float mercyUntil;
        /// <summary>
        /// -1 means there is no baseline yet, so the first scan after Reset only records the count.
        /// </summary>
        private static int lastAlive = -1;

        internal static float Progress
        {
            // The Max keeps short phases from dividing by less than one second; with phaseEnd at
            // float.MaxValue the result stays near 0.
            get { return Mathf.Clamp01((Time.time - phaseStart) / Mathf.Max(1f, phaseEnd - phaseStart)); }
        }

        // noites mais avancadas sobem a cadencia em 2% por noite, ate 20%
        internal static float LevelScale
        {
            // Night 1 gives 1.00, night 6 gives 1.10, and night 11 and later give 1.20.
            get { return 1f + Mathf.Min(Mathf.Max(Night.Number - 1, 0), 10) * 0.02f; }
        }

        // Hunt, Blood Moon e Infestation intensificam a curva da noite
        internal static float ModScale
        {
            get
            {
                switch (Night.Mod)
                {
                    case NightMod.Hunt: return 1.15f;
                    case NightMod.BloodMoon: return 1.10f;
                    case NightMod.Infestation: return 1.05f;
                    default: return 1f;
                }
            }
        }

        internal static void Reset()
        {
            Phase = Phase.Calm;
            Aggression = 1f;
            Mercy = false;
            mercyUntil = 0f;
            phaseStart = Time.time;
            phaseEnd = float.MaxValue;
            lastAlive = -1;
        }

        internal static void OnLive()
        {
            Enter(Phase.Calm, U.Rand(35f, 60f));
        }

        private static void Enter(Phase p, float duration)
        {
            Phase = p;
            phaseStart = Time.time;
            phaseEnd = Time.time + duration;
        }

        // abre um pico fora da curva, exceto durante a clemencia
        internal static void ForcePeak(float duration)
        {
            // Ignored while Mercy holds.
            if (Mercy) return;
            Enter(Phase.Peak, duration);
        }

        internal static void ForceRelax(float duration)
        {
            Enter(Phase.Relax, duration);
        }

        internal static float DriftChance
        {
            get
            {
                if (Mercy) return 0f;
                float p;
                switch (Phase)
                {
                    case Phase.Calm: p = 0.05f; break;
                    // With Cfg.I at 1, a BuildUp halfway through gives 0.21, or 0.2415 on a Hunt
                    // night; Relax and Mercy give 0.
                    case Phase.BuildUp: p = 0.14f + 0.14f * Progress; break;
                    case Phase.Peak: p = 0.33f; break;
                    default: return 0f;
                }
                return Mathf.Clamp01(p * Cfg.I * ModScale);
            }
        }

        internal static bool Pressing
        {
            get { return !Mercy && (Phase == Phase.BuildUp || Phase == Phase.Peak); }
        }

        internal static void Tick()
        {
            // Clients, and hosts with creatures off, hold Aggression at the neutral 1.
            if (!U.IsHost || !Cfg.CreaturesOn) { Aggression = 1f; return; }

            float now = Time.time;
            if (now >= nextCheck)
            {
                nextCheck = now + 0.5f;
                CheckMercy();
            }
            // Mercy lapses 20 s after the last scan that found a low-health player.
            if (Mercy && now > mercyUntil) Mercy = false;
            // At most one phase change happens per frame.
            if (now >= phaseEnd) Advance();

            // cadencia-alvo por fase
            float target;
            switch (Phase)
            {
                case Phase.Calm: target = 0.86f; break;
                case Phase.BuildUp: target = 1.02f + 0.16f * Progress; break;
                case Phase.Peak: target = 1.30f; break;
                default: target = 0.72f; break;
            }
            // a curva da noite manda no ritmo; nivel alto empurra mais.
            target = 1f + (target - 1f) * Cfg.I;
            // Cfg.I above scales only the distance from 1, so the phase targets spread around
            // neutral (Peak 1.30 becomes 1.60 with Cfg.I at 2); LevelScale and ModScale then
            // multiply the whole target.
            target *= LevelScale * ModScale;
            if (Mercy) target = Mathf.Min(target, 0.72f);
            // Example: a Peak with Cfg.I at 1 on night 6 of a Hunt gives 1.30 × 1.10 × 1.15 ≈
            // 1.64, clamped to 1.6. Aggression then climbs 0.25 per second of scaled time, taking
            // 2.4 s to get there from 1.0.
            Aggression = Mathf.MoveTowards(Aggression, Mathf.Clamp(target, 0.6f, 1.6f), Time.deltaTime * 0.25f);
        }

        private static void Advance()
        {
            // Hunt encurta calmaria e tensao em 25%
            float hurry = Night.Mod == NightMod.Hunt ? 0.75f : 1f;
            switch (Phase)
            {
                // Under Hunt a BuildUp lasts 33.75..60 s instead of 45..80; Peak and Relax lengths
                // are unchanged.
                case Phase.Calm: Enter(Phase.BuildUp, U.Rand(45f, 80f) * hurry); break;
                case Phase.BuildUp: Enter(Phase.Peak, U.Rand(20f, 35f)); break;
                case Phase.Peak: Enter(Phase.Relax, U.Rand(25f, 40f)); break;
                default: Enter(Phase.Calm, U.Rand(30f, 60f) * hurry); break;
            }
        }

        // varredura de vida do time inteiro a cada ~0.5s: (a) alguem com
        // <=25% de vida da tregua mesmo em BuildUp/Peak; (b) morte no
        // time encurta a fase atual e abre o alivio (anti-TPK)
        private static float nextCheck;

        private static void CheckMercy()
        {
            System.Collections.Generic.List<PlayerAvatar> players = U.Players;
            if (players == null) return;
            int alive = 0;
            for (int i = 0; i < players.Count; i++)
            {
                PlayerAvatar p = players[i];
                if (!U.Alive(p)) continue;
                alive++;
                if (U.Health01(p) <= 0.25f)
                {
                    // entrar na clemencia encerra a tensao em curso
                    if (!Mercy) ForceRelax(U.Rand(25f, 35f));
                    // Only the first low-health hit forces Relax; later scans just push mercyUntil
                    // forward.
                    Mercy = true;
                    mercyUntil = Time.time + 20f;
                }
            }
            // A drop in the alive count that still leaves someone alive opens a 25..40 s Relax; a
            // total wipe does not.
            if (lastAlive >= 0 && alive < lastAlive && alive > 0)
                ForceRelax(U.Rand(25f, 40f));
            lastAlive = alive;
        }
    }
}
