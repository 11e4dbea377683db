/*
 * After the loading screen starts its level animation, replaces the level number text with the
 * night title and adds a half-size mod credit line in the mod colour under the level name. The
 * patch is skipped entirely when the opening option is off, and errors are reported instead of
 * thrown.
 */
using HarmonyLib;
using UnityEngine;

namespace NoiteProfunda {
  [HarmonyPatch(typeof(LoadingUI), "LevelAnimationStart")]
  internal static class P_LoadingTitle {
    private static bool Prepare() { return Cfg.OpeningOn; }
    private static void Postfix(LoadingUI __instance) {
      try {
        var rm = RunManager.instance;
        var g = LevelGenerator.Instance;
        if (rm == null || rm.skipLoadingUI || g == null || g.Level == null) return;
        if (!SemiFunc.RunIsLevel(g.Level)) return;
        // Refreshes the night state when this generator instance differs from the one last
        // recorded.
        if (g.GetInstanceID() != Night.GenId) Night.OnGeneratorStart(g);

        var levelNumber = __instance.levelNumberText;
        var levelName = __instance.levelNameText;
        if (levelNumber != null) {
          Txt.SetReferenceFont(levelNumber.font);
          levelNumber.text = Night.Title(levelNumber.font);
        }
        if (levelName != null) {
          string label = Night.ModName(levelName.font);
          // Falls back to the hint text when no mod name is available.
          if (string.IsNullOrEmpty(label)) label = Night.ModHint(levelName.font);
          if (!string.IsNullOrEmpty(label)) {
            string hex = ColorUtility.ToHtmlStringRGB(Night.ModColor);
            levelName.overflowMode = TMPro.TextOverflowModes.Overflow;
            levelName.text = levelName.text + "\n<size=50%><color=#" + hex + ">" + label + "</color></size>";
          }
        }
      } catch (System.Exception e) { Safe.Report("p.loading", e); }
    }
  }
}
