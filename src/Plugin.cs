/*
 * Plugin is the BepInEx entry point. Awake binds the config, applies the Harmony patches, creates
 * the persistent host object, then logs translation problems. Each step has its own try, so one
 * failure still lets the later steps run. Patcher patches each marked class of this assembly on
 * its own and counts successes and failures.
 */
using System;
using System.Reflection;
using BepInEx;
using BepInEx.Logging;
using HarmonyLib;
using UnityEngine;

namespace NoiteProfunda
{
    [BepInPlugin(GUID, NAME, VERSION)]
    public class Plugin : BaseUnityPlugin
    {
        /// <summary>
        /// Also used as the Harmony instance id.
        /// </summary>
        public const string GUID = "noiteprofunda.repo";
        public const string NAME = "Noite Profunda";
        public const string VERSION = "1.2.0";

        internal static ManualLogSource Log;
        internal static Harmony Harmony;
        internal static GameObject Host;
        void Awake()
        {
            Log = Logger;
            try { Cfg.Bind(Config); }
            catch (Exception e) { Log.LogError(e); }
            try { Harmony = new Harmony(GUID); Patcher.PatchAll(Harmony); }
            catch (Exception e) { Log.LogError(e); }
            try { EnsureHost(); }
            catch (Exception e) { Log.LogError(e); }
            try
            {
                var problems = Strings.Problems();
                foreach (string p in problems) Log.LogWarning("Traducao: " + p);
                int langs = 0; foreach (string _ in Strings.Languages) langs++;
                Log.LogInfo("Idiomas: " + langs + ", problemas: " + problems.Count + ".");
            }
            catch (Exception e) { Log.LogError(e); }
            Log.LogInfo(NAME + " " + VERSION + " carregado.");
        }

        /// <summary>
        /// Does nothing if the host exists. HideAndDontSave plus DontDestroyOnLoad keep it across
        /// scene loads, and it carries the Runner used to start coroutines.
        /// </summary>
        internal static void EnsureHost()
        {
            if (Host != null) return;
            Host = new GameObject("NoiteProfunda.Host");
            Host.hideFlags = HideFlags.HideAndDontSave;
            DontDestroyOnLoad(Host);
            Host.AddComponent<Runner>();
        }
    }

    internal static class Patcher
    {
        internal static int Applied;
        internal static int Failed;

        internal static void PatchAll(Harmony h)
        {
            // GetTypes pode falhar se UMA classe nao carrega. Sem isso nenhum
            // patch seria aplicado.
            Type[] types;
            try { types = typeof(Plugin).Assembly.GetTypes(); }
            catch (ReflectionTypeLoadException e)
            {
                // The exception's Types array holds the types that did load, with nulls for the
                // failures.
                types = Array.FindAll(e.Types, t => t != null);
            }
            foreach (Type t in types)
            {
                object[] attrs;
                try { attrs = t.GetCustomAttributes(typeof(HarmonyPatch), false); }
                catch { continue; }
                if (attrs == null || attrs.Length == 0) continue;
                try
                {
                    // Each class is patched on its own, so one failing class is counted and logged
                    // without stopping the rest.
                    h.CreateClassProcessor(t).Patch();
                    Applied++;
                }
                catch (Exception e)
                {
                    Failed++;
                    Plugin.Log.LogWarning("Patch ignorado (" + t.Name + "): " + e.Message);
                }
            }
            // Applied after the attribute-marked classes, and its failure is only logged.
            try { Perf.Apply(h); } catch (Exception e) { Plugin.Log.LogWarning("Perf: " + e.Message); }
            Plugin.Log.LogInfo("Patches: " + Applied + " ok, " + Failed + " ignorados.");
        }
    }
}
