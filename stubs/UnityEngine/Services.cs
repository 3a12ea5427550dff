// Stand-ins for outside services and packages: Unity Analytics, Unity Ads, the Anti-Cheat Toolkit's ObscuredPrefs and the maker's plugin; they print, store in memory, or are empty.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult
    {
        Ok
    }

    // Analytics service stand-in: prints each event with its parameters.
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            var pairs = eventData == null ? "" : string.Join(", ", eventData.Select(p => p.Key + "=" + p.Value));
            Debug.Log("Analytics.CustomEvent: " + customEventName + " " + pairs);
            return AnalyticsResult.Ok;
        }
    }
}

namespace UnityEngine.Advertisements
{
    // Ads service stand-in: starting it only prints; no ads are shown.
    public static class Advertisement
    {
        public static bool isInitialized { get; internal set; }

        public static void Initialize(string gameId, bool testMode = false)
        {
            isInitialized = true;
            Debug.Log("Advertisement.Initialize: " + gameId + " (ads service stand-in: no ads are shown)");
        }
    }
}

namespace CodeStage.AntiCheat.ObscuredTypes
{
    using UnityEngine;

    // Stand-in of the Anti-Cheat Toolkit's ObscuredPrefs: stored through PlayerPrefs, same keys, no obscuring.
    public static class ObscuredPrefs
    {
        public static int GetInt(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(key, defaultValue);
        }

        public static void SetInt(string key, int value)
        {
            PlayerPrefs.SetInt(key, value);
        }
    }
}

// The maker's plugin: nothing of it is called. An empty namespace leaves no trace in the assembly, so one
// internal placeholder type keeps the namespace there and lets `using DorteRiaPlugin;` compile.
namespace DorteRiaPlugin
{
    static class NamespacePlaceholder
    {
    }
}
