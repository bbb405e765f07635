// Stand-in for the Vungle SDK: an ad is available once initialized; a played ad ends on a later frame.
using System;
using UnityEngine;

public static class Vungle
{
    static bool initialized;
    public static event Action onAdEndedEvent;

    static Vungle() => Engine.Resetting += () => onAdEndedEvent = null;

    public static void init(string androidAppId, string iosAppId, string windowsAppId) => initialized = true;
    public static bool isAdvertAvailable() => initialized;

    public static void playAd(bool incentivized, string user, int orientation)
    {
        Debug.Log("[ads] Vungle video");
        Engine.Later(() => onAdEndedEvent?.Invoke());
    }
}
