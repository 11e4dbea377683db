/*
 * Holds the BepInEx entries and exposes getters for the rest of the mod. Before Bind runs, the
 * getters fall back to defaults: intensity 1 and every switch on.
 */
using BepInEx.Configuration;
using UnityEngine;

namespace NoiteProfunda
{
    // Configuracao do mod.
    internal static class Cfg
    {
        internal static ConfigEntry<float> Intensity;
        internal static ConfigEntry<bool> Performance;
        internal static ConfigEntry<bool> Creatures;
        internal static ConfigEntry<bool> Atmosphere;
        internal static ConfigEntry<bool> Opening;
        internal static ConfigEntry<bool> World;
        internal static ConfigEntry<bool> GentleFlashes;

        /// <summary>
        /// Clamped again here, so a value outside 0.25..2 in the config is still bounded.
        /// </summary>
        internal static float I { get { return Intensity == null ? 1f : Mathf.Clamp(Intensity.Value, 0.25f, 2f); } }
        internal static bool PerfOn { get { return Performance == null || Performance.Value; } }
        internal static bool CreaturesOn { get { return Creatures == null || Creatures.Value; } }
        internal static bool AtmosOn { get { return Atmosphere == null || Atmosphere.Value; } }
        internal static bool OpeningOn { get { return Opening == null || Opening.Value; } }
        internal static bool WorldOn { get { return World == null || World.Value; } }

        // Luzes suaves pela opcao do mod ou pela fotossensibilidade do jogo.
        internal static bool Gentle
        {
            get
            {
                if (GentleFlashes != null && GentleFlashes.Value) return true;
                try { return SemiFunc.Photosensitivity(); }
                catch { return false; }
            }
        }

        internal static void Bind(ConfigFile c)
        {
            // BepInEx keys each entry by section and key, so renaming one starts a fresh entry at
            // its default and drops the user's stored value.
            Intensity = c.Bind("Geral", "Intensidade", 1f, new ConfigDescription("Intensidade geral (0.25 = leve, 1 = padrao, 2 = brutal).", new AcceptableValueRange<float>(0.25f, 2f)));
            Performance = c.Bind("Geral", "Desempenho", true, "Otimizacoes internas de desempenho.");
            Creatures = c.Bind("Geral", "Criaturas", true, "Comportamento reformulado.");
            Atmosphere = c.Bind("Geral", "Atmosfera", true, "Camada de atmosfera.");
            Opening = c.Bind("Geral", "Abertura", true, "Menu e telas de carregamento.");
            World = c.Bind("Geral", "Mundo", true, "Variacoes do mundo.");
            GentleFlashes = c.Bind("Acessibilidade", "LuzesSuaves", false, "Reduz piscadas fortes de luz.");
        }
    }
}
