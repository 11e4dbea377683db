/*
 * Job 2, settings: the config file the plugin wrote takes effect at the next start (intensity
 * clamped 0.25..2 by the entry's range and again by Cfg.I), a switch off leaves its patches out
 * and its systems idle, and gentle flashes follow the mod's option or the game's photosensitivity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using HarmonyLib;
using NoiteProfunda.Example;
using UnityEngine;
using Xunit;

namespace NoiteProfunda.Tests
{
    public class SettingsTests
    {
        // The plugin's config file with some "Key = value" lines changed.
        static string Edited(params (string key, string value)[] set)
        {
            string cfg = File.ReadAllText(Path.Combine(Host.Folder, "BepInEx", "config", Plugin.GUID + ".cfg"));
            foreach (var (key, value) in set)
            {
                int at = cfg.IndexOf("\n" + key + " = ") + 1, end = cfg.IndexOf('\n', at);
                Assert.True(at > 0, key);
                cfg = cfg.Substring(0, at) + key + " = " + value + cfg.Substring(end);
            }
            return cfg;
        }

        // A start on the given file: Cfg bound to it while a runs, then the plugin's entries are put back.
        static void Started(string text, Action<ConfigFile> a)
        {
            var saved = (Cfg.Intensity, Cfg.Performance, Cfg.Creatures, Cfg.Atmosphere, Cfg.Opening, Cfg.World, Cfg.GentleFlashes);
            string path = Path.Combine(Host.Folder, Guid.NewGuid().ToString("N") + ".cfg");
            File.WriteAllText(path, text);
            var c = new ConfigFile(path, false);
            try { Cfg.Bind(c); a(c); }
            finally { (Cfg.Intensity, Cfg.Performance, Cfg.Creatures, Cfg.Atmosphere, Cfg.Opening, Cfg.World, Cfg.GentleFlashes) = saved; }
        }

        [Fact]
        public void ConfigFileTakesEffectAtTheNextStart()
        {
            Host.Load();
            Assert.True(Cfg.I == 1f && Cfg.PerfOn && Cfg.CreaturesOn && Cfg.AtmosOn && Cfg.OpeningOn && Cfg.WorldOn && !Cfg.Gentle);
            Started(Edited(("Intensidade", "1.5"), ("Desempenho", "false"), ("Criaturas", "false"), ("Atmosfera", "false"),
                ("Abertura", "false"), ("Mundo", "false"), ("LuzesSuaves", "true")), c =>
            {
                Assert.Equal(1.5f, Cfg.I);
                Assert.False(Cfg.PerfOn || Cfg.CreaturesOn || Cfg.AtmosOn || Cfg.OpeningOn || Cfg.WorldOn);
                Assert.True(Cfg.Gentle);
            });
            // Out of range in the file: the entry's range clamps it, and Cfg.I clamps an entry that has no range.
            foreach (var (raw, want) in new[] { ("7", 2f), ("0.1", 0.25f) })
                Started(Edited(("Intensidade", raw)), c =>
                {
                    Assert.Equal(want, Cfg.Intensity.Value);
                    Cfg.Intensity = c.Bind("Teste", "SemLimite", float.Parse(raw, CultureInfo.InvariantCulture), "");
                    Assert.Equal(want, Cfg.I);
                });
        }

        [Fact]
        public void SwitchOffLeavesItsPatchesOutAndItsSystemsIdle()
        {
            Host.Load();
            var pairs = new[] { ("Criaturas", typeof(P_UpdateAgent)), ("Atmosfera", typeof(P_Flashlight)), ("Abertura", typeof(P_LoadingTitle)), ("Mundo", typeof(P_Seasonal)) };
            // A scratch Harmony instance patches with the same methods: unpatching it would take the plugin's out too, so it
            // must patch nothing (and if it did, the plugin's patches are put back).
            var h = new Harmony("noiteprofunda.testes.chaves");
            foreach (var (key, patch) in pairs)
            {
                var info = ((HarmonyPatch)patch.GetCustomAttributes(typeof(HarmonyPatch), false)[0]).info;
                Assert.Contains(AccessTools.Method(info.declaringType, info.methodName), Plugin.Harmony.GetPatchedMethods());
                List<MethodInfo> got = null;
                Started(Edited((key, "false")), c => got = h.CreateClassProcessor(patch).Patch());
                if (got?.Count > 0) { h.UnpatchAll(h.Id); Plugin.Harmony.CreateClassProcessor(patch).Patch(); }
                Assert.Empty(got ?? new());
            }
            int replaced = Perf.Replaced;
            Started(Edited(("Desempenho", "false")), c => Perf.Apply(h));
            bool perfPatched = h.GetPatchedMethods().Any();
            if (perfPatched) { h.UnpatchAll(h.Id); Perf.Apply(Plugin.Harmony); }
            Assert.False(perfPatched);
            Assert.Equal(replaced, Perf.Replaced);

            Scene.BuildLevel(1);
            Engine.Step();
            Assert.True(Hunter.Active && Horror.Active);
            Started(Edited(("Criaturas", "false"), ("Atmosfera", "false"), ("Mundo", "false")), c =>
            {
                Pacing.Aggression = 1.4f;
                Engine.Step();
                Assert.False(Hunter.Active || Horror.Active);
                Assert.Equal(1f, Pacing.Aggression);
                var other = Seasonal.Natural() == GameManager.GameEvents.Winter ? GameManager.GameEvents.Halloween : GameManager.GameEvents.Winter;
                GameManager.instance.currentGameEvent = other;
                Seasonal.ApplyForLevel();
                Assert.Equal(other, GameManager.instance.currentGameEvent);
            });
        }

        [Fact]
        public void GentleFlashesAlsoFromTheGamesPhotosensitivity()
        {
            Host.Load();
            Assert.False(Cfg.Gentle);
            SemiFunc.photosensitivity = true;
            try { Assert.True(Cfg.Gentle); }
            finally { SemiFunc.photosensitivity = false; }
        }
    }
}
