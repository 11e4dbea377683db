/*
 * Test host: loads the plugin once per test run the way the loader does, in a scratch working
 * folder, and keeps every log line. Tests run one at a time: the mod's state is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx;
using BepInEx.Logging;
using NoiteProfunda;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NoiteProfunda.Tests
{
    internal static class Host
    {
        internal static readonly List<string> Log = new List<string>();
        internal static string Folder;
        private static Plugin plugin;

        internal static Plugin Load()
        {
            if (plugin != null) return plugin;
            Folder = Path.Combine(Path.GetTempPath(), "noiteprofunda-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            Directory.SetCurrentDirectory(Folder);
            UnityEngine.Application.persistentDataPath = Path.Combine(Folder, "persistent");
            ManualLogSource.Logged += (src, level, o) => Log.Add(level + ": " + o);
            plugin = PluginLoader.Load<Plugin>();
            return plugin;
        }
    }
}
