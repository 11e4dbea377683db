/*
 * Job 1, load: the plugin binds its settings, applies every patch class, rewrites the game's
 * physics calls, creates the persistent host object and checks its translations.
 */
using System.IO;
using System.Linq;
using HarmonyLib;
using Xunit;

namespace NoiteProfunda.Tests
{
    public class LoadTests
    {
        [Fact]
        public void PluginLoadsThroughTheLoader()
        {
            Host.Load();
            string cfg = File.ReadAllText(Path.Combine(Host.Folder, "BepInEx", "config", Plugin.GUID + ".cfg"));
            foreach (string key in new[] { "Intensidade", "Desempenho", "Criaturas", "Atmosfera", "Abertura", "Mundo", "LuzesSuaves" })
                Assert.Contains(key + " = ", cfg);
            int patchClasses = typeof(Plugin).Assembly.GetTypes().Count(t => t.GetCustomAttributes(typeof(HarmonyPatch), false).Length > 0);
            Assert.Equal(patchClasses, Patcher.Applied);
            Assert.Equal(0, Patcher.Failed);
            Assert.True(Perf.Replaced > 0);
            Assert.NotNull(Plugin.Host.GetComponent<Runner>());
            Assert.Contains(Host.Log, l => l.Contains("Idiomas: 21, problemas: 0."));
        }
    }
}
