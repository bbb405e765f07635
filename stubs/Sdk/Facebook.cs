// Stand-in for the Facebook SDK (Facebook.Unity): signs in a local account from FACEBOOK_USER_ID /
// FACEBOOK_USER_NAME (its session kept in the device's prefs) and answers the Graph calls for it on a later frame.
using System;
using System.Collections.Generic;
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
        public bool Cancelled => false;
    }

    public static class FB
    {
        const string SessionKey = "facebook.session";
        static string Setting(string name, string fallback) => Environment.GetEnvironmentVariable(name) is { Length: > 0 } v ? v : fallback;
        static string UserId => Setting("FACEBOOK_USER_ID", "fb-local-user");
        static string UserName => Setting("FACEBOOK_USER_NAME", "Local User");

        public static bool IsInitialized { get; private set; }
        public static bool IsLoggedIn => PlayerPrefs.GetInt(SessionKey, 0) == 1;

        public static void Init(Action onInitComplete) => Engine.Later(() => { IsInitialized = true; onInitComplete(); });

        public static void ActivateApp() { }

        public static void LogInWithReadPermissions(IEnumerable<string> permissions, Action<ILoginResult> callback) => Engine.Later(() =>
        {
            PlayerPrefs.SetInt(SessionKey, 1);
            Debug.Log("[facebook] signed in as " + UserName + " (" + string.Join(", ", permissions) + ")");
            var result = new Result();
            result.ResultDictionary["user_id"] = UserId;
            callback(result);
        });

        public static void LogOut() => PlayerPrefs.DeleteKey(SessionKey);

        public static void API(string query, HttpMethod method, Action<IGraphResult> callback) => Engine.Later(() =>
        {
            var result = new Result();
            switch (query.TrimStart('/').Split('?')[0])
            {
                case "me":
                    result.ResultDictionary["id"] = UserId;
                    result.ResultDictionary["name"] = UserName;
                    result.ResultDictionary["locale"] = "en_US";
                    break;
                case "me/friends":
                    result.ResultDictionary["data"] = new List<object>();
                    break;
                case "me/picture":
                    result.Texture = new Texture2D(50, 50);
                    break;
            }
            callback(result);
        });

        public static class Mobile
        {
            public static void AppInvite(Uri appLinkUrl) => Debug.Log("[facebook] app invite " + appLinkUrl);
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
