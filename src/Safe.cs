/*
 * Logs exceptions as warnings, at most once per tag every 30 seconds of real time, and swallows
 * any failure of its own so reporting never throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace NoiteProfunda
{
    // Rate-limits warnings per tag so a failing loop can't flood the console.
    internal static class Safe
    {
        private static readonly Dictionary<string, float> last = new Dictionary<string, float>();

        internal static void Report(string tag, Exception e)
        {
            try
            {
                float now = Time.realtimeSinceStartup;
                float prev;
                // A suppressed call does not update the timestamp, so the 30-second window always
                // counts from the last warning actually logged.
                if (last.TryGetValue(tag, out prev) && now - prev < 30f) return;
                last[tag] = now;
                if (Plugin.Log != null) Plugin.Log.LogWarning("[" + tag + "] " + e);
            }
            catch { }
        }
    }
}
