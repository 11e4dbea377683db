/*
 * Jobs 12 to 16, the world around the players: mimic valuables, the atmosphere's tints, the level's
 * lamps and the flashlight, the screen overlay and the main menu's mood, each run by the loaded
 * plugin on the example host's scenes.
 */
using System.Collections.Generic;
using System.Linq;
using NoiteProfunda.Example;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace NoiteProfunda.Tests
{
    /// <summary>
    /// Every test here begins with Host.Load, through Live or directly, and the tests that change
    /// SemiFunc.photosensitivity or the menu season set it back themselves, because Night,
    /// GameManager.instance and SemiFunc hold static state that would otherwise carry from one test
    /// into the next.
    /// </summary>
    public class WorldTests
    {
        /// <summary>A level of the given night made live with the modifier and season forced.</summary>
        static Example.Level Live(int completed, NightMod mod, GameManager.GameEvents season = GameManager.GameEvents.None,
            bool multi = false, string room = "sala-1")
        {
            Host.Load();
            Example.Level L = Scene.BuildLevel(completed, multi, room);
            // The modifier and season are forced after the level is built and before the single
            // step, so the plugin's first frame on this level sees the forced values.
            Night.Mod = mod;
            GameManager.instance.currentGameEvent = season;
            Engine.Step();
            // Stops a test early if the night never went live, instead of letting it fail later on
            // effects that were never switched on.
            Assert.True(Night.Live);
            return L;
        }

        /// <summary>
        /// First throws when no canvas has this name, so any test that reads the overlay fails at
        /// once if the overlay was never created.
        /// </summary>
        static Transform OverlayRoot => Engine.Objects<Canvas>().First(c => c.name == "NoiteProfunda.Overlay").transform;

        /// <summary>The local player holds each valuable in turn, next to it; answers which ones were mimics.</summary>
        static SortedSet<int> GrabEach(Example.Level L, bool host)
        {
            var mimics = new SortedSet<int>();
            PhysGrabber hand = L.Local.GetComponentInChildren<PhysGrabber>();
            foreach (ValuableObject v in L.Valuables)
            {
                PhysGrabObject o = v.physGrabObject;
                Vector3 at = o.centerPoint;
                float value = v.dollarValueCurrent, paranoia = Horror.Paranoia;
                int rpcs = v.photonView.SentRpcs.Count;
                // Stands the player 2 units to one side of the valuable's centre and 0.3 below it,
                // near enough to grab it.
                Scene.Move(L.Local, at + new Vector3(2f, -0.3f, 0f));
                // Clearing the played list means the scrape check below can only see sounds from
                // this grab.
                AudioSource.Played.Clear();
                hand.Grab(o);
                // Steps at most six frames and stops as soon as the scrape plays, so a valuable
                // that has not scraped by then counts as ordinary.
                for (int i = 0; i < 6 && !AudioSource.Played.Any(p => p.clip == Sfx.Scrape); i++) Engine.Step();
                hand.Release();
                // Only investigate calls made at the exact centre point count, and they are
                // collected before the branches below use them.
                var calls = EnemyDirector.instance.InvestigateCalls.Where(c => c.position == at).ToList();
                if (!AudioSource.Played.Any(p => p.clip == Sfx.Scrape && p.position == at))
                {
                    Assert.Equal(value, v.dollarValueCurrent);
                    Assert.Empty(o.rb.Forces);
                    continue;
                }
                // Mimics are recorded by network view ID, not list position, so the host and
                // client sets can be compared even when the lists are in different orders.
                mimics.Add(v.photonView.ViewID);
                Assert.True(Horror.Paranoia > paranoia + 15f);
                // On a client the mimic only frightens: no jolt, no enemy call, no value change
                // and no RPC sent.
                if (!host)
                {
                    Assert.Empty(o.rb.Forces);
                    Assert.Empty(calls);
                    Assert.Equal(value, v.dollarValueCurrent);
                    Assert.Equal(rpcs, v.photonView.SentRpcs.Count);
                    continue;
                }
                Assert.Contains(o.rb.Forces, f => f.mode == ForceMode.VelocityChange && f.value.y > 0.9f);
                // The investigate radius is 18 scaled by Hunter.InvestigateMul, compared to 3
                // decimal places.
                Assert.Equal(18f * Hunter.InvestigateMul(), Assert.Single(calls).radius, 3);
                // The new value is 1.6 times the old, rounded to the nearest 100, but at least 100
                // more: 1000 gives 1600 (above 1100), while 120 gives 192, rounded to 200, so the
                // floor of 220 wins.
                float raised = Mathf.Max(Mathf.Round(value * 1.6f / 100f) * 100f, value + 100f);
                Assert.Equal(raised, v.dollarValueCurrent);
                // The raised value goes to the other clients only, so the host's own value is set
                // directly and not through its own RPC.
                Assert.Contains(v.photonView.SentRpcs, r => r.Method == "DollarValueSetRPC" && r.Target == RpcTarget.Others && (float)r.Parameters[0] == raised);
            }
            return mimics;
        }

        [Fact]
        public void MimicsSameOnEveryClientScareAllAndOnlyTheHostJoltsDrawsAndRaises()
        {
            // This room's night 2 wants two mimics, which the list index alone would pick differently.
            const string room = "sala-mimicos";
            // The seed makes both rooms' runs repeatable, so the host and client results can be
            // compared.
            Random.InitState(12);
            Example.Level L = Live(1, NightMod.Mimics, multi: true, room: room);
            Scene.Run(5.2f);
            SortedSet<int> onHost = GrabEach(L, true);
            Assert.Equal(2, onHost.Count);

            // A client of the same room, its valuables listed the other way round.
            L = Live(1, NightMod.Mimics, multi: true, room: room);
            // The mate's owner is listed ahead of the local player's, and the grabs below are
            // checked as a client's.
            PhotonNetwork.SetRoom(room, L.Mate.photonView.Owner, L.Local.photonView.Owner);
            // Reversing the list makes the choice of mimics independent of list order, because the
            // client must find the same view IDs as the host.
            ValuableDirector.instance.valuableList.Reverse();
            Scene.Run(5.2f);
            Assert.Equal(onHost, GrabEach(L, false));

            // The first night has none, even on a mimic night.
            L = Live(0, NightMod.Mimics);
            Scene.Run(5.2f);
            Assert.Empty(GrabEach(L, true));
        }

        [Fact]
        public void AtmosphereTintsBloodMoonBlackoutFogAndWinterUntilEveryExtractionIsDone()
        {
            Live(1, NightMod.BloodMoon);
            Scene.Run(2f);
            EnvironmentDirector ed = EnvironmentDirector.Instance;
            // Each component of none is 9, outside the normal 0 to 1 range; Tint writes it into
            // the overrides first, so an override still equal to none afterwards was not written
            // during that run.
            Color amb = ed.AmbientColor, fog = ed.FogColor, none = new Color(9f, 9f, 9f);
            Color Tint(NightMod mod, GameManager.GameEvents season)
            {
                Night.Mod = mod;
                GameManager.instance.currentGameEvent = season;
                // Both overrides are reset before every run so that one mode's tint cannot carry
                // into the next check.
                ed.ambientOverride = ed.fogColorOverride = none;
                Scene.Run(0.5f);
                return ed.ambientOverride;
            }

            Color c = Tint(NightMod.BloodMoon, GameManager.GameEvents.None);
            Assert.True(c.r > amb.r && c.g < amb.g && c.b < amb.b);
            // Blood moon shifts the fog towards red as well as the ambient light.
            Assert.True(ed.fogColorOverride.r > fog.r && ed.fogColorOverride.g < fog.g);
            c = Tint(NightMod.Blackout, GameManager.GameEvents.None);
            Assert.True(c.r < amb.r && c.g < amb.g && c.b < amb.b);
            // Blackout darkens every ambient channel but leaves the fog colour unset.
            Assert.Equal(none, ed.fogColorOverride);
            Tint(NightMod.Fog, GameManager.GameEvents.None);
            // Fog brings the far fog distance to between 16.5 and 29.5, starts it closer than
            // usual and sets the far clip 2 units beyond it.
            Assert.InRange(ed.fogDistanceOverride.y, 16.5f, 29.5f);
            Assert.True(ed.fogDistanceOverride.x < ed.FogStartDistance);
            Assert.Equal(ed.fogDistanceOverride.y + 2f, ed.farClipOverride, 4);
            c = Tint(NightMod.None, GameManager.GameEvents.Winter);
            Assert.True(c.b > amb.b && c.r < amb.r);
            // A hunt night sets no ambient tint.
            Assert.Equal(none, Tint(NightMod.Hunt, GameManager.GameEvents.None));

            // Every extraction point done: the final ascent stays vivid.
            RoundDirector.instance.allExtractionPointsCompleted = true;
            // Once all extraction points are done nothing is tinted, even with blood moon and
            // winter together.
            Assert.Equal(none, Tint(NightMod.BloodMoon, GameManager.GameEvents.Winter));
        }

        [Theory]
        [InlineData(false, 0.02f)]
        [InlineData(true, 0.35f)]
        public void FlashlightFlickersThroughTheControllerPatchGentlerWithGentleFlashes(bool gentle, float floor)
        {
            Example.Level L = Live(1, NightMod.None);
            Light spot = L.Flashlight.spotlight;
            SemiFunc.photosensitivity = gentle;
            // The finally block puts photosensitivity back even when an assertion fails, since it
            // is static and would change later tests.
            try
            {
                Random.InitState(5);
                LightFx.FlashlightFlicker(1f);
                var seen = new List<float>();
                Scene.Run(1f, each: _ => seen.Add(spot.intensity));
                Assert.Contains(seen, i => i < 0.9f);
                // No frame may go below the floor, 0.02 normally or 0.35 with photosensitivity,
                // allowing 0.001 of rounding.
                Assert.All(seen, i => Assert.True(i >= floor - 0.001f));
                Scene.Run(0.3f);
                // By 1.3 s after the call the flicker is over and the spotlight is back at exactly
                // 1.
                Assert.Equal(1f, spot.intensity);
            }
            finally { SemiFunc.photosensitivity = false; }
        }

        [Fact]
        public void BlackoutDimsLevelLightsOnceAndHoldsThemDown()
        {
            Example.Level L = Live(1, NightMod.Blackout);
            Scene.Run(4f);
            foreach (PropLight p in L.Lamps)
            {
                // The lamps' base of 1.2 is cut to 0.3 of that, 0.36, in both the stored original
                // and the live intensity, so code that restores the original cannot undo the
                // blackout.
                Assert.Equal(1.2f * 0.3f, p.originalIntensity, 4);
                Assert.Equal(1.2f * 0.3f, p.lightComponent.intensity, 4);
            }
            PropLight far = L.Lamps.OrderBy(p => (p.transform.position - L.Local.transform.position).sqrMagnitude).Last();
            Vector3 under = far.transform.position - Vector3.up * 2.8f;
            // Two point eight below the farthest lamp counts as dark once that lamp is dimmed.
            Assert.True(LightFx.IsDark(under));

            // The game relights it: the cap brings it down again within half a second.
            far.lightComponent.intensity = 1.2f;
            Scene.Run(0.6f);
            Assert.Equal(0.36f, far.lightComponent.intensity, 4);
            // The stored original stays at 0.36, so the relit value of 1.2 is not taken as the new
            // base.
            Assert.Equal(0.36f, far.originalIntensity, 4);
        }

        [Fact]
        public void LampsFlickerAroundAPointAndComeBackAsTheyWere()
        {
            Example.Level L = Live(1, NightMod.None);
            Scene.Run(4f);
            PropLight far = L.Lamps.OrderBy(p => (p.transform.position - L.Local.transform.position).sqrMagnitude).Last();
            Vector3 at = far.transform.position, under = at - Vector3.up * 2.8f;
            // With the lamp at full strength the point under it is lit, while a point away from
            // the lamps is dark.
            Assert.False(LightFx.IsDark(under));
            Assert.True(LightFx.IsDark(new Vector3(12f, 0f, 12f)));
            List<(Vector3 position, float volume, float falloff)> plays = LightManager.instance.lampFlickerSound.Plays;
            int sounds = plays.Count;

            Random.InitState(8);
            // One lamp lies within 5 units of the point, and a second call made straight away
            // returns 0.
            Assert.Equal(1, LightFx.FlickerAround(under, 5f, 1f, false));
            Assert.Equal(0, LightFx.FlickerAround(under, 5f, 1f, false));
            // Only the first call played a flicker sound, and it played at the lamp's position.
            Assert.Equal(sounds + 1, plays.Count);
            Assert.Equal(at, plays[^1].position);
            // With these extra arguments two lamps are reported and, as the count below shows, no
            // sound is played.
            Assert.Equal(2, LightFx.FlickerAround(Vector3.zero, 60f, 3f, true, 2, false));
            Assert.Equal(sounds + 1, plays.Count);
            float least = 1.2f;
            // The minimum starts at the lamps' base of 1.2 and follows the far lamp's dip frame by
            // frame.
            Scene.Run(0.6f, each: _ => least = Mathf.Min(least, far.lightComponent.intensity));
            Assert.True(least < 1f);
            // Exactly two other lamps go almost fully dark, matching the 2 reported.
            Assert.Equal(2, L.Lamps.Count(p => p != far && p.lightComponent.intensity < 0.1f));
            Scene.Run(3.2f);
            // After the flickers every lamp is back at exactly 1.2.
            Assert.All(L.Lamps, p => Assert.Equal(1.2f, p.lightComponent.intensity));

            far.turnedOff = true;
            // A lamp that is switched off no longer lights the point, however bright its light was
            // set.
            Assert.True(LightFx.IsDark(under));
        }

        [Fact]
        public void OverlayShowsTheNightAndDropsWhatIsNotRequestedAgain()
        {
            Live(1, NightMod.BloodMoon);
            Scene.Run(1f);
            Transform root = OverlayRoot;
            RawImage vig = root.Find("vig").GetComponent<RawImage>(), blink = root.Find("blink").GetComponent<RawImage>();
            // With paranoia at 50 and no threat this gives 0.10 + 0.16 = 0.26, checked within
            // 0.03.
            float want = 0.10f + Horror.Paranoia / 100f * 0.32f + Horror.Threat * 0.12f;
            Assert.True(vig.enabled);
            Assert.InRange(vig.color.a, want - 0.03f, want + 0.03f);
            Assert.Equal(new Color(0.16f, 0f, 0f, vig.color.a), vig.color);

            Overlay.Blink(0.2f);
            Scene.Run(0.1f);
            Assert.True(blink.enabled && blink.color.a > 0.3f);
            Scene.Run(0.2f);
            Assert.False(blink.enabled);
            SemiFunc.photosensitivity = true;
            Overlay.Blink(0.2f);
            Scene.Run(0.1f);
            // Photosensitivity is switched back off before the assertion, so a failing check
            // cannot leave it on.
            SemiFunc.photosensitivity = false;
            Assert.False(blink.enabled);

            // Snow and a caption stay while asked for every frame, and go once no longer asked for.
            Scene.Run(1f, each: _ => { Overlay.SnowWanted = true; Overlay.Caption("algo no escuro", 1f, null); });
            Transform snow = root.Find("snow");
            TextMeshProUGUI caption = root.Find("caption").GetComponent<TextMeshProUGUI>();
            Assert.True(snow.gameObject.activeSelf);
            // The snow layer holds 70 flakes.
            Assert.Equal(70, snow.childCount);
            Assert.True(caption.enabled && caption.color.a > 0.99f);
            Assert.Equal("algo no escuro", caption.text);
            // One second with no requests is enough for both to switch off.
            Scene.Run(1f);
            Assert.False(snow.gameObject.activeSelf);
            Assert.False(caption.enabled);
        }

        [Fact]
        public void MenuMoodRedOrWinterBlueAndTheLightsBackOnLeaving()
        {
            Host.Load();
            Random.InitState(3);
            Menu m = Scene.BuildMenu();
            Engine.Step();
            // The season is forced to none after the first step, so the menu's red mood is what
            // gets checked.
            GameManager.instance.currentGameEvent = GameManager.GameEvents.None;
            AudioSource.Played.Clear();
            var titles = new HashSet<string>();
            // Titles are gathered only on frames where the plugin's title exists, to catch every
            // text it shows.
            Scene.Run(14f, each: _ => { if (m.Left.Find("NoiteProfunda.Title") is Transform t) titles.Add(t.GetComponent<TextMeshProUGUI>().text); });

            Assert.Contains(AudioSource.Played, p => p.clip == Sfx.MenuPulse);
            Assert.Equal(new Color(0.32f, 0f, 0f), Overlay.MenuVignetteColor);
            RawImage vig = OverlayRoot.Find("vig").GetComponent<RawImage>();
            Assert.Equal(0.32f, vig.color.r);
            Assert.InRange(vig.color.a, 0.2f, 0.65f);
            AudioSource drone = Plugin.Host.GetComponents<AudioSource>().Single(s => s.clip == Sfx.Drone);
            Assert.True(drone.isPlaying && drone.loop && drone.volume > 0.1f);
            string brand = Loc.Ui("brand", m.Title.font);
            Assert.Contains(brand, titles);
            // Besides the brand, at least one other title of the same length is shown.
            Assert.Contains(titles, t => t != brand && t.Length == brand.Length);
            Assert.Null(m.Left.Find("NoiteProfunda.Snow"));
            TextMeshProUGUI caption = OverlayRoot.Find("caption").GetComponent<TextMeshProUGUI>();
            // The caption must be one of the menu texts, localised with the reference font.
            Assert.Contains(caption.text, Strings.MenuKeys.Select(k => Loc.Ui(k, Txt.RefFont)));

            // The lights flicker; leaving the menu mid-flicker gives them back their intensity.
            float[] bases = m.Lights.Select(l => l.intensity).ToArray();
            // Steps up to 600 frames until any light falls at least 0.01 below its starting
            // intensity; the next assertion fails if none did.
            for (int i = 0; i < 600 && !m.Lights.Where((l, k) => l.intensity < bases[k] - 0.01f).Any(); i++) Engine.Step();
            Assert.Contains(m.Lights, l => l.intensity < bases[m.Lights.IndexOf(l)] - 0.01f);
            // Making the first level current counts as leaving the menu, and a single step
            // restores every light exactly.
            m.Run.levelCurrent = m.Run.levels[0];
            Engine.Step();
            Assert.Equal(bases, m.Lights.Select(l => l.intensity));
            Scene.Run(0.6f);
            // The drone stops within 0.6 s of leaving.
            Assert.False(drone.isPlaying);

            m = Scene.BuildMenu();
            GameManager.instance.currentGameEvent = GameManager.GameEvents.Winter;
            Scene.Run(1f);
            // In winter the vignette turns dark blue, and snow appears both on the menu's left
            // panel and on the overlay.
            Assert.Equal(new Color(0.05f, 0.08f, 0.16f), Overlay.MenuVignetteColor);
            Assert.NotNull(m.Left.Find("NoiteProfunda.Snow").GetComponent<RawImage>().texture);
            Assert.True(OverlayRoot.Find("snow").gameObject.activeSelf);
        }
    }
}
