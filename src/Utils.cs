/*
 * Static helpers for screen orientation, GameObject layers, Unix time conversion and display
 * strings for countdowns and currency.
 */
using System;
using System.Globalization;
using UnityEngine;

public static class Utils
{
    /// <summary>
    /// True keeps the screen in its current orientation; false lets it rotate again.
    /// </summary>
    public static void DeviceOrientationLock(bool isLock)
    {
        if (isLock)
        {
            // Locks to whichever side is longer now; a square screen locks to portrait.
            Screen.orientation = Screen.width > Screen.height ? ScreenOrientation.LandscapeLeft : ScreenOrientation.Portrait;
        }
        else
        {
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
    }

    public static void SetLayers(GameObject go, int layer)
    {
        go.layer = layer;
        // Recurses through all descendants, not only direct children.
        foreach (Transform child in go.transform)
        {
            SetLayers(child.gameObject, layer);
        }
    }

    public static DateTime UnixTimeStampToDateTime(long unixTimeStamp)
    {
        // Returns UTC; callers such as PlayerDataManager call ToLocalTime for display.
        return DateTimeOffset.FromUnixTimeSeconds(unixTimeStamp).UtcDateTime;
    }

    /// <summary>
    /// Countdown text: 3723 seconds gives "01:02:03".
    /// </summary>
    public static string GetTimeFormat(int seconds)
    {
        // Hours are not wrapped: 90000 seconds gives "25:00:00".
        return string.Format("{0:00}:{1:00}:{2:00}", seconds / 3600, seconds / 60 % 60, seconds % 60);
    }

    public static string GetCurrencyNumberString(int value)
    {
        // The invariant culture groups with commas: 1234567 gives "1,234,567".
        return value.ToString("#,0", CultureInfo.InvariantCulture);
    }
}
