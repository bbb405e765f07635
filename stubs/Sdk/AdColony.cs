// Stand-in for the AdColony SDK: a video is available once configured; a shown video finishes on a later frame.
using System;
using UnityEngine;

public static class AdColony
{
    static bool configured;
    public static event Action<bool> OnVideoFinished;

    static AdColony() => Engine.Resetting += () => OnVideoFinished = null;

    public static void Configure(string appVersion, string appId, params string[] zoneIds) => configured = true;
    public static bool IsVideoAvailable(string zoneId) => configured;

    public static void ShowVideoAd(string zoneId)
    {
        Debug.Log("[ads] AdColony video (" + zoneId + ")");
        Engine.Later(() => OnVideoFinished?.Invoke(true));
    }
}
