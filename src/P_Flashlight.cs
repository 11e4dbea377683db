/*
 * A Harmony postfix on FlashlightController.Update scales the spotlight by LightFx.FlashlightMul,
 * and Prepare skips patching when Cfg.AtmosOn is false.
 */
using HarmonyLib;
using UnityEngine;

namespace NoiteProfunda
{
    [HarmonyPatch(typeof(FlashlightController), "Update")]
    internal static class P_Flashlight
    {
        private static bool Prepare() { return Cfg.AtmosOn; }
        private static void Postfix(FlashlightController __instance)
        {
            try
            {
                // Only the controller equal to FlashlightController.Instance is scaled, and only
                // while the multiplier is below 1.
                if (LightFx.FlashlightMul < 0.999f && __instance == FlashlightController.Instance &&
                    __instance.spotlight != null) __instance.spotlight.intensity *= LightFx.FlashlightMul;
            }
            catch (System.Exception ex) { Safe.Report("p.flashlight", ex); }
        }
    }

}
