/*
 * Hooks the game so Night recomputes before each level generates and Seasonal can add Winter after
 * the game's own seasonal check, plus a one-time late check for sessions that never build a level.
 * Each hook reports exceptions instead of letting them reach the game's code.
 */
using HarmonyLib;
using Photon.Pun;
using UnityEngine;

namespace NoiteProfunda
{
    [HarmonyPatch(typeof(LevelGenerator), "Start")]
    internal static class P_GeneratorStart
    {
        /// <summary>
        /// A prefix runs before LevelGenerator.Start, so the seed and the event are set before
        /// generation begins.
        /// </summary>
        private static void Prefix(LevelGenerator __instance)
        {
            try { Night.OnGeneratorStart(__instance); }
            catch (System.Exception ex) { Safe.Report("p.genstart", ex); }
        }
    }

    // depois de cada checagem sazonal do jogo, liga o inverno quando a data
    // pede e nenhum evento esta ativo; so e' aplicado com o mundo ligado
    [HarmonyPatch(typeof(GameManager), "CheckForSeasonalEvent")]
    internal static class P_Seasonal
    {
        /// <summary>
        /// Harmony skips this patch when Prepare returns false at patch time, so turning the world
        /// option on later does not install it.
        /// </summary>
        private static bool Prepare() { return Cfg.WorldOn; }
        private static void Postfix(GameManager __instance)
        {
            try { Seasonal.OnVanillaCheck(__instance); }
            catch (System.Exception ex) { Safe.Report("p.season", ex); }
        }
    }

    // uma unica verificacao tardia, assim que o GameManager existe: cobre
    // sessoes sem LevelGenerator (lobby/tutorial); clientes seguem o host
    internal static class SeasonLate
    {
        private static bool done;

        internal static void Tick()
        {
            if (done) return;
            GameManager gm = GameManager.instance;
            if (gm == null) return;
            // done is set as soon as a GameManager exists, so this check runs at most once, even
            // when the world option is off.
            done = true;
            if (!Cfg.WorldOn) return;
            try
            {
                // An event received from the host, or being a non-master client in a room, leaves
                // the event as it is.
                if (gm.gameEventFromHost) return;
                if (PhotonNetwork.InRoom && !PhotonNetwork.IsMasterClient) return;
                Seasonal.OnVanillaCheck(gm);
            }
            catch (System.Exception ex) { Safe.Report("season.late", ex); }
        }
    }
}
