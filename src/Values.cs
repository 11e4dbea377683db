/*
 * Greed nights are worth more. On the host, with the world option on and the Greed modifier, a
 * Harmony postfix on the game's value-setting method raises each valuable's value once by half
 * (whole dollars), its original value with it, and in multiplayer tells the other clients through
 * the game's own RPC, as Mimics does. Reset forgets which valuables were raised.
 */
using System;
using System.Collections.Generic;
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace NoiteProfunda;

// Noite de Ganancia: tudo vale mais.
internal static class Values
{
    private static readonly HashSet<int> raised = new HashSet<int>();

    internal static void Reset() => raised.Clear();

    internal static void OnValueSet(ValuableObject v)
    {
        if (v == null || !Cfg.WorldOn || Night.Mod != NightMod.Greed || !U.IsHost) return;
        if (!v.dollarValueSet || v.dollarValueCurrent <= 0f) return;
        // Once per valuable, however often the game runs the method.
        if (!raised.Add(v.GetInstanceID())) return;
        v.dollarValueOriginal = Mathf.Round(v.dollarValueOriginal * 1.5f);
        v.dollarValueCurrent = Mathf.Round(v.dollarValueCurrent * 1.5f);
        if (U.Multi && v.photonView != null && v.photonView.ViewID != 0)
            v.photonView.RPC("DollarValueSetRPC", RpcTarget.Others, v.dollarValueCurrent);
    }
}

[HarmonyPatch(typeof(ValuableObject), nameof(ValuableObject.DollarValueSetLogic))]
internal static class P_DollarValue
{
    static bool Prepare() => Cfg.WorldOn;

    static void Postfix(ValuableObject __instance)
    {
        try { Values.OnValueSet(__instance); }
        catch (Exception ex) { Safe.Report("p.values", ex); }
    }
}
