/*
 * Works out, for each generated level, a night number, a seed shared by every client in the same
 * room, an optional modifier drawn from weighted odds and a hint index, and tells the other
 * systems when that night starts and when it is actually playable. A new LevelGenerator, seen
 * either through the Start hook or through Tick's fallback, drops Live, recomputes the night, lets
 * Seasonal adjust the game event from the fresh modifier and resets every system. Tick runs every
 * frame and raises Live once the level is generated and the game is in its main state, calling
 * each system's OnLive exactly once per generator. Title, ModName, ModHint and ModColor only read
 * the computed state for the HUD.
 */
using System;
using Photon.Pun;
using TMPro;
using UnityEngine;

namespace NoiteProfunda
{
    // modificadores da noite; a ordem segue os pesos de Night.Compute
    internal enum NightMod { None, Blackout, Fog, Hunt, Greed, Infestation, Whispers, BloodMoon, Mimics }

    // identifica a noite atual e mantem os sistemas alinhados a ela
    internal static class Night
    {
        /// <summary>
        /// True only when SemiFunc.RunIsLevel accepts the current level; the hint and the modifier
        /// are drawn only then.
        /// </summary>
        internal static bool RunLevel;
        // numero da noite: niveis concluidos na partida + 1
        internal static int Number;
        /// <summary>
        /// Stays None on the first night, outside run levels, or when Cfg.WorldOn is off, because
        /// Compute returns before the modifier draw.
        /// </summary>
        internal static NightMod Mod;
        internal static int Seed;

        // true apenas com o nivel gerado e o jogo no estado principal:
        // os sistemas nao atuam com o mapa gerando/carregando
        internal static bool Live;
        /// <summary>
        /// Set only on the first ready frame of each generator, so if Live drops and comes back on
        /// the same level, LiveTime keeps counting from the first start instead of restarting.
        /// </summary>
        internal static float LiveSince;
        internal static float LiveTime
        {
            get { return Live ? Time.time - LiveSince : 0f; }
        }

        internal static int GenId = int.MinValue;     // id do LevelGenerator rastreado
        /// <summary>
        /// Records which generator has already fired OnLive; comparing it with GenId is what makes
        /// OnLive run once per level.
        /// </summary>
        private static int liveForGen = int.MinValue;

        // chamado a partir do hook em LevelGenerator.Start: e' o momento em que
        // o LevelGenerator.Instance existe e a seed da noite pode ser ajustada
        internal static void OnGeneratorStart(LevelGenerator gen)
        {
            Plugin.EnsureHost();
            if (gen == null) return;
            // The id check makes a repeat call for the same generator a no-op, which matters
            // because both the Start prefix and Tick's fallback can report the same generator.
            int id = gen.GetInstanceID();
            if (id == GenId) return;          // mesmo gerador ja rastreado
            GenId = id;
            // Live is dropped first, so no system acts while the new map generates.
            Live = false;
            // Compute must run before the seasonal step, because ApplyForLevel reads
            // Night.RunLevel and Night.Mod to decide whether to force Halloween.
            Compute();
            try { Seasonal.ApplyForLevel(); }
            catch (Exception ex) { Safe.Report("season", ex); }
            ResetSystems();                   // estado de noite anterior nunca vaza
        }

        // O seed combina o nome do nivel, o numero da noite e a sala: online,
        // todos os clientes da mesma sala chegam a mesma noite; offline, um
        // salt por sessao.
        private static readonly string sessionSalt = Guid.NewGuid().ToString("N");

        private static void Compute()
        {
            // Every output is cleared before the early returns, so a missing RunManager or level
            // leaves no modifier or hint from the previous level.
            RunLevel = false;
            Number = 0;
            Mod = NightMod.None;
            hintIdx = -1;

            RunManager rm = RunManager.instance;
            if (rm == null || rm.levelCurrent == null) return;
            Level lc = rm.levelCurrent;
            try { RunLevel = SemiFunc.RunIsLevel(lc); }
            catch { RunLevel = false; }
            // A levelsCompleted of 0 gives night 1.
            Number = rm.levelsCompleted + 1;

            string room = null;
            try
            {
                if (SemiFunc.IsMultiplayer() && PhotonNetwork.CurrentRoom != null)
                    room = PhotonNetwork.CurrentRoom.Name;
            }
            catch { }
            // Offline, or when the room lookup throws, the per-session salt is used instead, so
            // the same level and night repeat their seed within one session but differ between
            // sessions.
            if (string.IsNullOrEmpty(room)) room = sessionSalt;

            // The level name, night number and room are joined as name|3|room on night 3 before
            // hashing; every part must match for two clients to get the same night.
            Seed = U.StableHash(lc.name + "|" + Number + "|" + room);
            if (!RunLevel) return;

            // Every random pick comes from this one generator in a fixed order (hint, then the
            // Blood Moon check, then the weighted roll), so adding or reordering a draw changes
            // the outcome for every seed.
            System.Random r = new System.Random(Seed);
            hintIdx = r.Next(Strings.HintKeys.Length);
            // The first night, and worlds with Cfg.WorldOn off, keep no modifier, though the hint
            // index has already been drawn.
            if (!Cfg.WorldOn || Number <= 1) return;

            if (r.NextDouble() < 0.05) { Mod = NightMod.BloodMoon; return; }
            // Weights are indexed by NightMod value; an entry weighing 0 can never be picked,
            // because roll is never below 0.
            int[] weights = { 30, 12, 11, 10, 10, 0, 10, 0, 8 };
            // a Infestacao so entra no sorteio a partir da terceira noite
            // From night 3 the weights sum to 100, so roll is 0..99; on night 2 Infestation weighs
            // 0 and the sum is 91.
            weights[(int)NightMod.Infestation] = Number >= 3 ? 9 : 0;
            int total = 0;
            for (int i = 0; i < weights.Length; i++) total += weights[i];
            int roll = r.Next(total);
            // Walks the cumulative ranges: roll 45 fails index 0 (45 ≥ 30, leaving 15), fails
            // index 1 (15 ≥ 12, leaving 3), and 3 < 11 picks index 2.
            for (int i = 0; i < weights.Length; i++)
            {
                if (roll < weights[i]) { Mod = (NightMod)i; return; }
                roll -= weights[i];
            }
        }

        // titulo localizado com o numero da noite
        internal static string Title(TMP_FontAsset font = null) { return Loc.Ui("night.title", font).Replace("{0}", Number.ToString()); }

        // nome da noite exibido na HUD: nas noites de efeito, o nome do efeito;
        // numa noite comum, a marca na primeira noite e nada depois dela
        internal static string ModName(TMP_FontAsset font = null)
        {
            // Values not listed, None included, fall to the default: the brand on night 1 and an
            // empty string after that.
            switch (Mod)
            {
                case NightMod.Blackout: return Loc.Ui("mod.blackout", font);
                case NightMod.Fog: return Loc.Ui("mod.fog", font);
                case NightMod.Hunt: return Loc.Ui("mod.hunt", font);
                case NightMod.Greed: return Loc.Ui("mod.greed", font);
                case NightMod.Infestation: return Loc.Ui("mod.infestation", font);
                case NightMod.Whispers: return Loc.Ui("mod.whispers", font);
                case NightMod.BloodMoon: return Loc.Ui("mod.bloodmoon", font);
                case NightMod.Mimics: return Loc.Ui("mod.mimics", font);
                default: return Number <= 1 ? Loc.Ui("brand", font) : "";
            }
        }

        /// <summary>
        /// Mirrors ModName, using the hint keys.
        /// </summary>
        internal static string ModHint(TMP_FontAsset font = null)
        {
            switch (Mod)
            {
                case NightMod.Blackout: return Loc.Ui("hint.blackout", font);
                case NightMod.Fog: return Loc.Ui("hint.fog", font);
                case NightMod.Hunt: return Loc.Ui("hint.hunt", font);
                case NightMod.Greed: return Loc.Ui("hint.greed", font);
                case NightMod.Infestation: return Loc.Ui("hint.infestation", font);
                case NightMod.Whispers: return Loc.Ui("hint.whispers", font);
                case NightMod.BloodMoon: return Loc.Ui("hint.bloodmoon", font);
                case NightMod.Mimics: return Loc.Ui("hint.mimics", font);
                default:
                    // 1a noite comum: dica propria; depois dela, a dica sorteada
                    // pela seed do nivel, fixa enquanto o nivel durar
                    if (Number <= 1) return Loc.Ui("hint.first", font);
                    // hintIdx is -1 outside run levels or when Compute bailed out, which yields an
                    // empty hint.
                    if (hintIdx < 0 || hintIdx >= Strings.HintKeys.Length) return "";
                    return Loc.Ui(Strings.HintKeys[hintIdx], font);
            }
        }

        /// <summary>
        /// Colour of the modifier's HUD text; plain nights and any modifier not listed get the
        /// default dark red.
        /// </summary>
        internal static Color ModColor
        {
            get
            {
                switch (Mod)
                {
                    case NightMod.BloodMoon: return new Color(1.0f, 0.12f, 0.10f);
                    case NightMod.Fog: return new Color(0.75f, 0.80f, 0.85f);
                    case NightMod.Greed: return new Color(1.0f, 0.78f, 0.20f);
                    case NightMod.Whispers: return new Color(0.70f, 0.55f, 1.0f);
                    default: return new Color(0.85f, 0.10f, 0.10f);
                }
            }
        }

        /// <summary>
        /// Written only by Compute from the level seed, so the same hint stays for the whole level.
        /// </summary>
        private static int hintIdx = -1;

        // chamado todo frame pelo Plugin: detecta vida do nivel
        internal static void Tick()
        {
            // cobre um gerador que apareceu sem passar pelo hook do Start
            LevelGenerator gen = LevelGenerator.Instance;
            // Calls OnGeneratorStart directly when a new generator exists that the hook has not
            // handled; its id check keeps this from repeating on later frames.
            if (gen != null && gen.GetInstanceID() != GenId)
                OnGeneratorStart(gen);
            GameDirector director = GameDirector.instance;
            bool gameplayReady = RunLevel
                && gen != null
                && director != null
                && gen.Generated
                && director.currentState == GameDirector.gameState.Main
                && gen.GetInstanceID() == GenId;
            // a noite so fica viva com o nivel gerado e o jogo no estado principal
            if (gameplayReady)
            {
                Live = true;
                // Only the first ready frame of each generator records LiveSince and fires OnLive.
                if (liveForGen != GenId)
                {
                    liveForGen = GenId;
                    LiveSince = Time.time;
                    OnLive();
                }
            }
            else
            {
                // Any frame that fails a condition, such as leaving the main state, drops Live
                // without resetting LiveSince.
                Live = false;
            }
        }

        /// <summary>
        /// Each system is reset inside its own try, so one Reset that throws does not stop the
        /// rest; failures go to Safe.Report with a tag naming the system.
        /// </summary>
        private static void ResetSystems()
        {
            try { Pacing.Reset(); } catch (Exception ex) { Safe.Report("reset.pacing", ex); }
            try { Hunter.Reset(); } catch (Exception ex) { Safe.Report("reset.hunter", ex); }
            try { Horror.Reset(); } catch (Exception ex) { Safe.Report("reset.horror", ex); }
            try { LightFx.Reset(); } catch (Exception ex) { Safe.Report("reset.lights", ex); }
            try { Phantom.Reset(); } catch (Exception ex) { Safe.Report("reset.phantom", ex); }
            try { Whisper.Reset(); } catch (Exception ex) { Safe.Report("reset.whisper", ex); }
            try { Mimics.Reset(); } catch (Exception ex) { Safe.Report("reset.mimics", ex); }
            try { Atmos.Reset(); } catch (Exception ex) { Safe.Report("reset.atmos", ex); }
            try { Sfx.ResetLevel(); } catch (Exception ex) { Safe.Report("reset.sfx", ex); }
            try { Values.Reset(); } catch (Exception ex) { Safe.Report("reset.values", ex); }
            try { Calls.Reset(); } catch (Exception ex) { Safe.Report("reset.calls", ex); }
            try { Hearing.Reset(); } catch (Exception ex) { Safe.Report("reset.hearing", ex); }
        }

        /// <summary>
        /// Runs once per generator from Tick, with each system isolated as in ResetSystems; only
        /// the systems listed here get a start signal.
        /// </summary>
        private static void OnLive()
        {
            try { Pacing.OnLive(); } catch (Exception ex) { Safe.Report("live.pacing", ex); }
            try { Hunter.OnLive(); } catch (Exception ex) { Safe.Report("live.hunter", ex); }
            try { LightFx.OnLive(); } catch (Exception ex) { Safe.Report("live.lights", ex); }
            try { Atmos.OnLive(); } catch (Exception ex) { Safe.Report("live.atmos", ex); }
            try { Mimics.OnLive(); } catch (Exception ex) { Safe.Report("live.mimics", ex); }
            try { Horror.OnLive(); } catch (Exception ex) { Safe.Report("live.horror", ex); }
            try { Calls.OnLive(); } catch (Exception ex) { Safe.Report("live.calls", ex); }
            try { Hearing.OnLive(); } catch (Exception ex) { Safe.Report("live.hearing", ex); }
        }
    }
}
