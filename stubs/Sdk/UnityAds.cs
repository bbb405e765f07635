// Stand-in for Unity Ads (UnityEngine.Advertisements): ready once initialized; a shown video finishes on a later frame.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished }

    public class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool initialized;
        public static bool isSupported => true;
        public static bool allowPrecache;

        public static void Initialize(string appId) => initialized = true;
        public static bool isReady() => initialized;

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("[ads] Unity Ads video" + (zoneId == null ? "" : " (" + zoneId + ")"));
            // Always Finished here, whereas Unity Ads can also report Skipped or Failed.
            Engine.Later(() => options?.resultCallback?.Invoke(ShowResult.Finished));
        }
    }
}
