// Stand-in for SecurityPlayerPrefs (encrypted PlayerPrefs): a plain pass-through that keeps every value as text in UnityEngine.PlayerPrefs.
using System.Globalization;
using UnityEngine;

public static class SecurityPlayerPrefs
{
    public static string GetRawValue(string key) => PlayerPrefs.GetString(key, string.Empty);
    public static void SetRawValue(string key, string value) => PlayerPrefs.SetString(key, value);
    public static string GetString(string key, string defaultValue) => PlayerPrefs.HasKey(key) ? PlayerPrefs.GetString(key) : defaultValue;
    public static void SetString(string key, string value) => PlayerPrefs.SetString(key, value);
    public static int GetInt(string key, int defaultValue) => int.TryParse(GetString(key, null), out var v) ? v : defaultValue;
    public static void SetInt(string key, int value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
    public static float GetFloat(string key, float defaultValue) =>
        float.TryParse(GetString(key, null), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defaultValue;
    public static void SetFloat(string key, float value) => SetString(key, value.ToString("R", CultureInfo.InvariantCulture));
    public static void SetLong(string key, long value) => SetString(key, value.ToString(CultureInfo.InvariantCulture));
    public static void DeleteAll() => PlayerPrefs.DeleteAll();
    public static void Save() => PlayerPrefs.Save();
}
