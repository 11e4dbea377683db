/*
 * Picks the game's seasonal event from the local calendar date and applies it in two ways.
 * OnVanillaCheck only adds Winter when the game left no event active. ApplyForLevel runs on the
 * host before each level generates and sets the event to the calendar's choice, or to Halloween
 * when the night rolled Blood Moon. IsWinter and IsHalloween read the event currently set on
 * GameManager.
 */
using System;
using Photon.Pun;
using UnityEngine;

namespace NoiteProfunda
{
    // evento sazonal do jogo pela data: Halloween de 15/10 a 15/11,
    // inverno de dezembro a 10/01; uma noite de Blood Moon forca o Halloween
    internal static class Seasonal
    {
        internal static GameManager.GameEvents Natural()
        {
            // Uses the machine's local clock with inclusive bounds: 15 November still gives
            // Halloween, 16 November gives None, and 10 January is the last Winter day.
            DateTime now = DateTime.Now;
            if ((now.Month == 10 && now.Day >= 15) || (now.Month == 11 && now.Day <= 15))
                return GameManager.GameEvents.Halloween;
            if (now.Month == 12 || (now.Month == 1 && now.Day <= 10))
                return GameManager.GameEvents.Winter;
            return GameManager.GameEvents.None;
        }

        internal static bool IsWinter
        {
            get
            {
                GameManager gm = GameManager.instance;
                return gm != null && gm.currentGameEvent == GameManager.GameEvents.Winter;
            }
        }

        internal static bool IsHalloween
        {
            get
            {
                GameManager gm = GameManager.instance;
                return gm != null && gm.currentGameEvent == GameManager.GameEvents.Halloween;
            }
        }

        // chamado depois da checagem sazonal do jogo: liga o inverno quando
        // nenhum evento esta ativo e a data pede inverno
        internal static void OnVanillaCheck(GameManager gm)
        {
            if (gm == null || !Cfg.WorldOn) return;
            // An event that is already set, whether by the game or by the host, is never replaced
            // here.
            if (gm.currentGameEvent == GameManager.GameEvents.None && Natural() == GameManager.GameEvents.Winter)
                gm.GameEventSet(GameManager.GameEvents.Winter);
        }

        // ajusta o evento antes do nivel gerar (Night.OnGeneratorStart)
        internal static void ApplyForLevel()
        {
            GameManager gm = GameManager.instance;
            if (gm == null || !Cfg.WorldOn) return;
            // On multiplayer, only the host sets the event.
            if (U.Multi && !U.IsHost) return;
            GameManager.GameEvents want = Natural();
            if (Night.RunLevel && Night.Mod == NightMod.BloodMoon)
                want = GameManager.GameEvents.Halloween;
            // Unlike OnVanillaCheck, this can also clear an active event back to None when the
            // date calls for none.
            if (gm.currentGameEvent != want)
                gm.GameEventSet(want);
        }
    }
}
