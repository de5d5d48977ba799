using System;
using UnityEngine;

/// <summary>
/// The device services the game asks for directly.
/// </summary>
public static class PhoneUtility
{
    private const string StoreUrl = "https://store.example/app";
    private const string UpdateHelpUrl = "https://help.example/faq/102";

    /// <summary>
    /// Whether the screen may dim and the device sleep; battles turn it off while they run.
    /// </summary>
    public static bool canSleep { get; set; } = true;

    /// <summary>
    /// Seconds the device's local time is ahead of UTC, e.g. 10800 at UTC+3.
    /// </summary>
    public static int getLocalTimeOffset()
    {
        return (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalSeconds;
    }

    public static void openApplicationInStore()
    {
        Application.OpenURL(StoreUrl);
    }

    public static void openHelpshiftUpdateHelpURL()
    {
        Application.OpenURL(UpdateHelpUrl);
    }
}
