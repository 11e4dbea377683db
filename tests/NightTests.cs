/*
 * Jobs 3, 4 and 5: the night of each generated level (number, seed shared by the room, weighted
 * modifier, hint, Live only when generated and playing, systems reset and started once), the
 * loading screen's night title, and the seasonal event (date bounds, Blood Moon forcing Halloween
 * on the host, clients following the host, the one late check in the menu).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using HarmonyLib;
using NoiteProfunda.Example;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using Xunit;
using Ev = GameManager.GameEvents;

namespace NoiteProfunda.Tests
{
    public class NightTests
    {
        // The night a client gets for the run's level in a room: a fresh generator reported to the mod.
        static NightMod Roll(int levelsCompleted, string room, bool master = true, global::Level level = null)
        {
            RunManager rm = RunManager.instance;
            rm.levelsCompleted = levelsCompleted;
            rm.levelCurrent = level ?? rm.levels[levelsCompleted % rm.levels.Count];
            Player me = new Player(1, "Voce"), host = master ? me : new Player(2, "Marina");
            PhotonNetwork.SetRoom(room, me, host);
            var g = new GameObject("Gerador").AddComponent<LevelGenerator>();
            Night.OnGeneratorStart(g);
            UnityEngine.Object.DestroyImmediate(g.gameObject);
            return Night.Mod;
        }

        static string Room(int levelsCompleted, NightMod want)
        {
            for (int i = 0; i < 1000; i++) if (Roll(levelsCompleted, "sala-" + i) == want) return "sala-" + i;
            throw new Xunit.Sdk.XunitException("nenhuma sala com " + want);
        }

        // DateTime.Now answers `today` while a runs (a Harmony prefix, removed afterwards).
        static DateTime today;
        static bool Now(ref DateTime __result) { __result = today; return false; }
        static void Dated(Action a)
        {
            var h = new Harmony("noiteprofunda.testes.data");
            h.Patch(AccessTools.PropertyGetter(typeof(DateTime), nameof(DateTime.Now)), new HarmonyMethod(typeof(NightTests), nameof(Now)));
            try { a(); } finally { h.UnpatchAll(h.Id); }
        }

        [Fact]
        public void NightGoesLiveOncePerLevelAndResetsTheSystems()
        {
            Host.Load();
            var L = Scene.BuildLevel(1, true, "sala-vida");
            Assert.True(Night.RunLevel);
            Assert.Equal(2, Night.Number);
            Assert.False(Night.Live);                 // generated, but the game was not yet in its main state
            Engine.Step();
            Assert.True(Night.Live);
            float since = Night.LiveSince;
            Pacing.Phase = Phase.Peak; Pacing.Aggression = 1.5f;
            GameDirector gd = GameDirector.instance;
            gd.currentState = GameDirector.gameState.Outro;
            Engine.Step();
            Assert.False(Night.Live);
            gd.currentState = GameDirector.gameState.Main; L.Generator.Generated = false;
            Engine.Step();
            Assert.False(Night.Live);
            L.Generator.Generated = true;
            Engine.Step();
            Assert.True(Night.Live);
            Assert.Equal(since, Night.LiveSince);     // OnLive not run again: Pacing would be back in Calm
            Assert.Equal(Phase.Peak, Pacing.Phase);

            Scene.BuildLevel(2, true, "sala-vida");
            Assert.Equal(3, Night.Number);
            Assert.False(Night.Live);
            Assert.Equal(Phase.Calm, Pacing.Phase);
            Assert.Equal(1f, Pacing.Aggression);
            Engine.Step();
            Assert.True(Night.Live && Night.LiveSince > since);

            // A generated level that is not one of the run's (menu, lobby, shop) never goes live.
            RunManager.instance.levelCurrent = RunManager.instance.levelMainMenu;
            var g = new GameObject("Gerador").AddComponent<LevelGenerator>();
            while (!g.Generated) Engine.Step();
            Engine.Step();
            Assert.False(Night.RunLevel || Night.Live);
        }

        [Fact]
        public void SeedIsSharedByTheRoom()
        {
            Host.Load();
            Scene.BuildLevel(1, true, "sala-A");
            var host = (Night.Seed, Night.Mod, Night.ModHint());
            Assert.Equal(host.Mod, Roll(1, "sala-A", master: false));
            Assert.Equal(host, (Night.Seed, Night.Mod, Night.ModHint()));
            Scene.BuildLevel(1, true, "sala-A");
            Assert.Equal(host, (Night.Seed, Night.Mod, Night.ModHint()));
            Scene.BuildLevel(1, true, "sala-B");
            Assert.NotEqual(host.Seed, Night.Seed);
        }

        [Fact]
        public void ModifierIsWeightedFromNightTwoWithAHint()
        {
            Host.Load();
            Scene.BuildMenu();
            List<NightMod> Nights(int lc) => Enumerable.Range(0, 400).Select(i => Roll(lc, "noite-" + i)).ToList();
            Assert.All(Nights(0), m => Assert.Equal(NightMod.None, m));
            Assert.Equal(Loc.Ui("brand"), Night.ModName());
            Assert.Equal(Loc.Ui("hint.first"), Night.ModHint());
            var two = Nights(1);
            foreach (NightMod m in Enum.GetValues<NightMod>())
                if (m == NightMod.Infestation) Assert.DoesNotContain(m, two); else Assert.Contains(m, two);
            Assert.InRange(two.Count(m => m == NightMod.None) / 400f, 0.22f, 0.40f);   // weight 30 of 91, after 5% Blood Moon
            Assert.Contains(NightMod.Infestation, Nights(2));
            // a plain night after the first: no name, the hint drawn from the seed
            Roll(1, Room(1, NightMod.None));
            Assert.Equal("", Night.ModName());
            Assert.Contains(Night.ModHint(), Strings.HintKeys.Select(k => Loc.Ui(k)));
            // not a run level: no modifier, no hint
            Roll(3, Room(3, NightMod.Fog), level: RunManager.instance.levelMainMenu);
            Assert.False(Night.RunLevel);
            Assert.Equal(NightMod.None, Night.Mod);
            Assert.Equal("", Night.ModHint());
        }

        [Fact]
        public void LoadingScreenShowsTheNightTitleAndModifier()
        {
            Host.Load();
            Scene.BuildMenu();
            var hex = new List<string>();
            foreach (var (lc, room, key) in new[] { (0, "sala-1", "brand"), (1, Room(1, NightMod.None), null), (1, Room(1, NightMod.Fog), "mod.fog") })
            {
                var L = Scene.BuildLevel(lc, true, room);
                var number = L.Loading.levelNumberText; var name = L.Loading.levelNameText;
                Assert.Equal(Night.Title(number.font), number.text);
                Assert.Contains((lc + 1).ToString(), number.text);
                string line = key != null ? Loc.Ui(key, name.font) : Night.ModHint(name.font);
                Assert.NotEmpty(line);
                hex.Add(ColorUtility.ToHtmlStringRGB(Night.ModColor));
                Assert.Equal(L.Current.name + "\n<size=50%><color=#" + hex[^1] + ">" + line + "</color></size>", name.text);
                if (lc == 0) continue;
                RunManager.instance.skipLoadingUI = true;     // the game skips its loading screen: its own texts stay
                try { L.Loading.LevelAnimationStart(); } finally { RunManager.instance.skipLoadingUI = false; }
                Assert.Equal(L.Current.name, name.text);
            }
            Assert.NotEqual(hex[0], hex[2]);
        }

        [Fact]
        public void SeasonFollowsTheDateBounds()
        {
            Host.Load();
            Scene.BuildMenu();
            Scene.BuildLevel(1, true, Room(1, NightMod.None));
            GameManager gm = GameManager.instance;
            Dated(() =>
            {
                // before each level, on the host
                foreach (var (m, d, want) in new[] { (10, 14, Ev.None), (10, 15, Ev.Halloween), (11, 15, Ev.Halloween), (11, 16, Ev.None),
                    (11, 30, Ev.None), (12, 1, Ev.Winter), (1, 10, Ev.Winter), (1, 11, Ev.None) })
                {
                    today = new DateTime(2025, m, d, 23, 59, 0);
                    gm.currentGameEvent = want == Ev.None ? Ev.Winter : Ev.None;
                    Seasonal.ApplyForLevel();
                    Assert.Equal(want, gm.currentGameEvent);
                }
                // the game's own check (Halloween 20/10-3/11) with the mod's postfix adding Winter only when none is set
                foreach (var (m, d, want) in new[] { (12, 1, Ev.Winter), (1, 10, Ev.Winter), (1, 11, Ev.None), (10, 25, Ev.Halloween), (11, 10, Ev.None) })
                {
                    today = new DateTime(2026, m, d, 0, 0, 0);
                    gm.CheckForSeasonalEvent();
                    Assert.Equal(want, gm.currentGameEvent);
                }
            });
        }

        [Fact]
        public void BloodMoonForcesHalloweenOnTheHostAndClientsFollow()
        {
            Host.Load();
            Scene.BuildMenu();
            string blood = Room(2, NightMod.BloodMoon);
            GameManager gm = GameManager.instance;
            Dated(() =>
            {
                today = new DateTime(2025, 6, 1);
                Scene.BuildLevel(2, true, blood);
                Assert.Equal(NightMod.BloodMoon, Night.Mod);
                Assert.Equal(Ev.Halloween, gm.currentGameEvent);
                // a client of the same room gets the same night and keeps the host's event
                foreach (Ev sent in new[] { Ev.None, Ev.Winter })
                {
                    gm.currentGameEvent = sent;
                    Assert.Equal(NightMod.BloodMoon, Roll(2, blood, master: false));
                    Assert.Equal(sent, gm.currentGameEvent);
                }
            });
        }

        [Fact]
        public void LateSeasonCheckRunsOnceInTheMenuOnTheHost()
        {
            Host.Load();
            Scene.BuildMenu();
            Engine.Step();
            GameManager gm = GameManager.instance;
            FieldInfo done = typeof(SeasonLate).GetField("done", BindingFlags.NonPublic | BindingFlags.Static);
            void Check(Ev want)
            {
                done.SetValue(null, false);
                gm.currentGameEvent = Ev.None;
                Engine.Step();
                Assert.Equal(want, gm.currentGameEvent);
            }
            Dated(() =>
            {
                today = new DateTime(2025, 12, 5);
                PhotonNetwork.SetRoom("sala-menu", new Player(1, "Voce"), new Player(2, "Marina"));
                Check(Ev.None);                          // a client leaves the event to the host
                PhotonNetwork.LeaveRoom();
                gm.gameEventFromHost = true;
                try { Check(Ev.None); } finally { gm.gameEventFromHost = false; }
                Check(Ev.Winter);
                gm.currentGameEvent = Ev.None;
                Engine.Step();
                Assert.Equal(Ev.None, gm.currentGameEvent);   // only once
            });
        }
    }
}
