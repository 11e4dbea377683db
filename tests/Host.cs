/*
 * Test host: loads the plugin once per test run through the example host (as the loader does), in
 * a scratch working folder, and keeps every log line. Tests run one at a time: the mod's state is static.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BepInEx.Logging;
using NoiteProfunda.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NoiteProfunda.Tests
{
    internal static class Host
    {
        internal static readonly List<string> Log = new List<string>();
        internal static string Folder;

        internal static void Load()
        {
            if (Folder != null) return;
            Folder = Path.Combine(Path.GetTempPath(), "noiteprofunda-tests-" + Guid.NewGuid().ToString("N"));
            ManualLogSource.Logged += (src, level, o) => Log.Add(level + ": " + o);
            Scene.LoadPlugin(Folder);
        }
    }
}
