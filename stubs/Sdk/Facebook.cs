// Stand-in for the Facebook SDK (Facebook.Unity): signs in a local account from FACEBOOK_USER_ID / FACEBOOK_USER_NAME
// (friends' ids from FACEBOOK_FRIENDS, comma-separated; the session in a file of its own beside the device's prefs)
// and answers the Graph calls for it on a later frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Facebook.Unity
{
    public enum HttpMethod { GET }

    public interface ILoginResult { IDictionary<string, object> ResultDictionary { get; } bool Cancelled { get; } }

    public interface IGraphResult { IDictionary<string, object> ResultDictionary { get; } Texture2D Texture { get; } }

    class Result : ILoginResult, IGraphResult
    {
        public IDictionary<string, object> ResultDictionary { get; } = new Dictionary<string, object>();
        public Texture2D Texture { get; set; }
        /// <summary>
        /// Login is never cancelled here, while the real SDK reports true when the user closes the
        /// dialog.
        /// </summary>
        public bool Cancelled => false;
    }

    public static class FB
    {
        static string SessionFile => (Environment.GetEnvironmentVariable("UNITY_PREFS") is { Length: > 0 } p ? p : "playerprefs.json") + ".facebook";
        static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;
        static string UserId => Setting("FACEBOOK_USER_ID", "fb-local-user");
        static string UserName => Setting("FACEBOOK_USER_NAME", "Local User");

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => System.IO.File.Exists(SessionFile);

        public static void Init(Action onInitComplete) => Engine.Later(() => { IsInitialized = true; onInitComplete(); });

        /// <summary>
        /// Empty here; the real SDK logs an app activation event.
        /// </summary>
        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback) => Engine.Later(() =>
        {
            System.IO.File.WriteAllText(SessionFile, UserId);
            Debug.Log("[facebook] signed in as " + UserName + " (" + string.Join(", ", permissions) + ")");
            var result = new Result();
            result.ResultDictionary["user_id"] = UserId;
            callback(result);
        });

        public static void LogOut() => System.IO.File.Delete(SessionFile);

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback) => Engine.Later(() =>
        {
            var result = new Result();
            // Any other query answers with an empty result dictionary instead of the error the
            // real Graph API returns.
            switch (query.TrimStart('/').Split('?')[0])
            {
                case "me":
                    result.ResultDictionary["id"] = UserId;
                    result.ResultDictionary["name"] = UserName;
                    result.ResultDictionary["locale"] = "en_US";
                    break;
                case "me/friends":
                    result.ResultDictionary["data"] = Setting("FACEBOOK_FRIENDS", "").Split(',', StringSplitOptions.RemoveEmptyEntries)
                        .Select(id => (object)new Dictionary<string, object> { ["id"] = id }).ToList();
                    break;
                case "me/picture":
                    result.Texture = new Texture2D(50, 50);
                    break;
            }
            callback(result);
        });

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl) => Debug.Log("[facebook] app invite " + appLinkUrl.OriginalString);
        }
    }

    public static class Utilities
    {
        public static bool TryGetValue<T>(this IDictionary<string, object> dictionary, string key, out T value)
        {
            bool found = dictionary.TryGetValue(key, out object o) && o is T;
            value = found ? (T)o : default;
            return found;
        }
    }
}
