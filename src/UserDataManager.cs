/*
 * Static read-through cache over SecurityPlayerPrefs for bool, int, long, string, float and double
 * values, with change handlers keyed by the same string keys. Each getter loads a key from storage
 * once and serves later reads from its per-type dictionary; each setter writes storage, updates
 * the cache and then raises the generic handler, plus the int or float handler for those two
 * types. Invalidate, ClearCache and Reset drop cached entries, and the nested _Int, _Long, _Float,
 * _Bool and _Bool2D classes map an index onto a key pattern so arrays of saved values can be read
 * and written through indexers.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UserDataManager
{
    public delegate void OnValueChanged(object value);
    public delegate void OnIntValueChanged(int value);
    public delegate void OnFloatValueChanged(float value);

    public const string KEY_UNIQUE_ID = "soldefen_unique_id";

    /// <summary>
    /// Separate dictionaries per type, so one key read both as int and as bool gets two independent
    /// cached values.
    /// </summary>
    private static Dictionary<string, bool> cacheBool = new Dictionary<string, bool>();
    private static Dictionary<string, int> cacheInt = new Dictionary<string, int>();
    private static Dictionary<string, long> cacheLong = new Dictionary<string, long>();
    private static Dictionary<string, string> cacheString = new Dictionary<string, string>();
    private static Dictionary<string, float> cacheFloat = new Dictionary<string, float>();
    private static Dictionary<string, double> cacheDouble = new Dictionary<string, double>();
    private static string uniqueID = null;
    /// <summary>
    /// Handlers registered per key; an entry may hold null after its last handler is removed.
    /// </summary>
    private static Dictionary<string, OnValueChanged> callbacks = new Dictionary<string, OnValueChanged>();
    private static Dictionary<string, OnIntValueChanged> callbacksInt = new Dictionary<string, OnIntValueChanged>();
    private static Dictionary<string, OnFloatValueChanged> callbacksFloat = new Dictionary<string, OnFloatValueChanged>();

    /// <summary>
    /// Reads the saved ID and, only when it is empty, builds and saves a new one, so later calls
    /// return the same string.
    /// </summary>
    public static string GetUniqueID()
    {
        uniqueID = GetString(KEY_UNIQUE_ID, string.Empty);
        if (uniqueID.Length == 0)
        {
            System.Random random = new System.Random();
            DateTime time = new DateTime(1970, 1, 1, 8, 0, 0, DateTimeKind.Utc);
            double totalSecond = (DateTime.UtcNow - time).TotalSeconds;
            // Concatenates the system language name with three uppercase hex numbers and no
            // separators: whole seconds since the epoch set above, Time.time in microseconds (2.5
            // s gives 2500000, written 2625A0), and a random number below 1000000000.
            uniqueID = Application.systemLanguage + string.Format("{0:X}", Convert.ToInt32(totalSecond))
                + string.Format("{0:X}", Convert.ToInt64(Time.time * 1000000)) + string.Format("{0:X}", random.Next(1000000000));

            Debug.Log("Generated Unique ID: " + uniqueID);
            // SetString caches the new ID, so the GetString at the top returns it on later calls
            // without reading storage.
            SetString(KEY_UNIQUE_ID, uniqueID);
            SecurityPlayerPrefs.Save();
        }
        return uniqueID;
    }

    /// <summary>
    /// Reloads a key from storage into each typed cache that already holds it, using the plain
    /// getters, so the reload uses the type's zero, false or empty default rather than any default
    /// passed earlier. Caches that never held the key stay empty, and no handler is raised.
    /// </summary>
    public static void Invalidate(string key)
    {
        if (cacheBool.ContainsKey(key))
        {
            cacheBool.Remove(key);
            GetBool(key);
        }
        if (cacheInt.ContainsKey(key))
        {
            cacheInt.Remove(key);
            GetInt(key);
        }
        if (cacheLong.ContainsKey(key))
        {
            cacheLong.Remove(key);
            GetLong(key);
        }

        if (cacheString.ContainsKey(key))
        {
            cacheString.Remove(key);
            GetString(key);
        }

        if (cacheFloat.ContainsKey(key))
        {
            cacheFloat.Remove(key);
            GetFloat(key);
        }
        if (cacheDouble.ContainsKey(key))
        {
            cacheDouble.Remove(key);
            GetDouble(key);
        }
    }


    /// <summary>
    /// Also drops every registered handler, so callers must register them again after this.
    /// </summary>
    public static void ClearCache()
    {
        cacheBool.Clear();
        cacheInt.Clear();
        cacheLong.Clear();
        cacheString.Clear();
        cacheFloat.Clear();
        cacheDouble.Clear();
        callbacks.Clear();
        callbacksInt.Clear();
        callbacksFloat.Clear();
    }

    /// <summary>
    /// Clears memory first, then deletes all stored values, so later reads fall back to their
    /// defaults.
    /// </summary>
    public static void Reset()
    {
        ClearCache();
        SecurityPlayerPrefs.DeleteAll();
    }

    /// <summary>
    /// Creates an empty entry before combining, since += on a missing dictionary key would throw.
    /// </summary>
    public static void AddValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
        {
            callbacks.Add(key, null);
        }
        callbacks[key] += callback;
    }
    /// <summary>
    /// Does nothing for an unknown key; removing a handler that was never added leaves the entry
    /// unchanged.
    /// </summary>
    public static void RemoveValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
        {
            return;
        }
        callbacks[key] -= callback;
    }
    /// <summary>
    /// Replaces every handler on the key with this one; passing null clears them.
    /// </summary>
    public static void SetValueChangedHandler(string key, OnValueChanged callback)
    {
        if (!callbacks.ContainsKey(key))
        {
            callbacks.Add(key, null);
        }
        callbacks[key] = callback;
    }

    /// <summary>
    /// Receives the value boxed as object, so a handler must cast it to the type its setter used.
    /// </summary>
    private static void Callback(string key, object value)
    {
        if (callbacks.ContainsKey(key) && (callbacks[key]) != null)
        {
            callbacks[key](value);
        }
    }

    /// <summary>
    /// Int handlers are raised only by SetInt and the _Int indexer, after the generic handler for
    /// the same key.
    /// </summary>
    public static void AddIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
        {
            callbacksInt.Add(key, null);
        }
        callbacksInt[key] += callback;
    }
    public static void RemoveIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
        {
            return;
        }
        callbacksInt[key] -= callback;
    }
    public static void SetIntValueChangedHandler(string key, OnIntValueChanged callback)
    {
        if (!callbacksInt.ContainsKey(key))
        {
            callbacksInt.Add(key, null);
        }
        callbacksInt[key] = callback;
    }

    private static void CallbackInt(string key, int value)
    {
        if (callbacksInt.ContainsKey(key) && (callbacksInt[key]) != null)
        {
            callbacksInt[key](value);
        }
    }

    /// <summary>
    /// Float handlers work like the int ones and are raised by SetFloat and the _Float indexer.
    /// </summary>
    public static void AddFloatValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
        {
            callbacksFloat.Add(key, null);
        }
        callbacksFloat[key] += callback;
    }
    public static void RemoveFloatValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
        {
            return;
        }
        callbacksFloat[key] -= callback;
    }
    public static void SetFlaotValueChangedHandler(string key, OnFloatValueChanged callback)
    {
        if (!callbacksFloat.ContainsKey(key))
        {
            callbacksFloat.Add(key, null);
        }
        callbacksFloat[key] = callback;
    }

    private static void CallbackFloat(string key, float value)
    {
        if (callbacksFloat.ContainsKey(key) && callbacksFloat[key] != null)
        {
            callbacksFloat[key](value);
        }
    }
    /// <summary>
    /// Int getter with default value is 0
    /// </summary>
    /// <param name="key">key</param>
    /// <returns>value</returns>
    public static int GetInt(string key)
    {
        return GetInt(key, 0);
    }
    /// <summary>
    /// Int getter, cached after the first read
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="defaultValue">Value in case no data is stored</param>
    /// <returns></returns>
    public static int GetInt(string key, int defaultValue)
    {
        // Whatever storage returns on a miss is cached, so if the first GetInt(k, 5) got 5 back, a
        // later GetInt(k, 9) still returns 5 without reading storage.
        if (!cacheInt.ContainsKey(key))
        {
            cacheInt[key] = SecurityPlayerPrefs.GetInt(key, defaultValue);
        }
        return cacheInt[key];
    }
    /// <summary>
    /// Int setter
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="value">Value for set</param>
    public static void SetInt(string key, int value)
    {
        // Storage and cache are updated before the handlers run, so a handler that calls GetInt
        // sees the new value; handlers run even when the value did not change.
        SecurityPlayerPrefs.SetInt(key, value);
        cacheInt[key] = value;
        Callback(key, value);
        CallbackInt(key, value);
    }


    /// <summary>
    /// Float getter with default value is 0
    /// </summary>
    /// <param name="key">key</param>
    /// <returns>value</returns>
    public static float GetFloat(string key)
    {
        return GetFloat(key, 0f);
    }
    /// <summary>
    /// Float getter, cached after the first read
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="defaultValue">Value in case no data is stored</param>
    /// <returns></returns>
    public static float GetFloat(string key, float defaultValue)
    {
        if (!cacheFloat.ContainsKey(key))
        {
            cacheFloat[key] = SecurityPlayerPrefs.GetFloat(key, defaultValue);
        }
        return cacheFloat[key];
    }
    /// <summary>
    /// Float seter
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="value">Value for set</param>
    public static void SetFloat(string key, float value)
    {
        // Same order as SetInt: generic handler first, then the float handler.
        SecurityPlayerPrefs.SetFloat(key, value);
        cacheFloat[key] = value;
        Callback(key, value);
        CallbackFloat(key, value);
    }
    /// <summary>
    /// String getter with default value is ""
    /// </summary>
    /// <param name="key">key</param>
    /// <returns>value</returns>
    public static string GetString(string key)
    {
        return GetString(key, string.Empty);
    }
    /// <summary>
    /// String getter, cached after the first read
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="defaultValue">Value in case no data is stored</param>
    /// <returns></returns>
    public static string GetString(string key, string defaultValue)
    {
        if (!cacheString.ContainsKey(key))
        {
            cacheString[key] = SecurityPlayerPrefs.GetString(key, defaultValue);
        }
        return cacheString[key];
    }
    /// <summary>
    /// String setter
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="value">Value for set</param>
    public static void SetString(string key, string value)
    {
        SecurityPlayerPrefs.SetString(key, value);
        cacheString[key] = value;
        // Strings have no typed handler list, so only the generic handler is raised.
        Callback(key, value);
    }
    /// <summary>
    /// Bool getter with default value is false
    /// </summary>
    /// <param name="key">key</param>
    /// <returns>value</returns>
    public static bool GetBool(string key)
    {
        return GetBool(key, false);
    }
    /// <summary>
    /// Bool getter, cached after the first read
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="defaultValue">Value in case no data is stored</param>
    /// <returns></returns>
    public static bool GetBool(string key, bool defaultValue)
    {
        if (!cacheBool.ContainsKey(key))
        {
            // Bools are stored as ints; only a stored 1 reads as true, so any other int reads as
            // false.
            cacheBool[key] = SecurityPlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
        }
        return cacheBool[key];
    }
    /// <summary>
    /// Bool setter
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="value">Value for set</param>
    public static void SetBool(string key, bool value)
    {
        SecurityPlayerPrefs.SetInt(key, value ? 1 : 0);
        cacheBool[key] = value;
        Callback(key, value);
    }

    public static long GetLong(string key)
    {
        return GetLong(key, 0);
    }

    public static long GetLong(string key, long defaultValue)
    {
        if (!cacheLong.ContainsKey(key))
        {
            // The value is read as text and converted with long.Parse, which throws
            // FormatException if the text is not an integer.
            cacheLong[key] = long.Parse(SecurityPlayerPrefs.GetString(key, defaultValue.ToString()));
        }
        return cacheLong[key];
    }
    /// <summary>
    /// Long setter
    /// </summary>
    /// <param name="key">String with your key name</param>
    /// <param name="value">Value for set</param>
    public static void SetLong(string key, long value)
    {
        SecurityPlayerPrefs.SetLong(key, value);
        cacheLong[key] = value;
        // Long values raise only the generic handler, boxed as long.
        Callback(key, value);
    }

    public static double GetDouble(string key)
    {
        return GetDouble(key, 0);
    }

    public static double GetDouble(string key, double defaultValue)
    {
        if (!cacheDouble.ContainsKey(key))
        {
            // Same text round trip as GetLong, with double.Parse reading what SetDouble writes via
            // ToString.
            cacheDouble[key] = double.Parse(SecurityPlayerPrefs.GetString(key, defaultValue.ToString()));
        }
        return cacheDouble[key];
    }

    public static void SetDouble(string key, double value)
    {
        SecurityPlayerPrefs.SetString(key, value.ToString());
        cacheDouble[key] = value;
        Callback(key, value);
    }

    /// <summary>
    /// Base of the indexed accessors: key is a format pattern whose {0} is filled with the index.
    /// </summary>
    public class _Object
    {
        public string key;

        public string GetKey(int index)
        {
            // e.g. key "stage{0}_stars" with index 3 gives "stage3_stars"; a key without {0} gives
            // the same key for every index.
            return string.Format(key, index);
        }
    }

    /// <summary>
    /// Indexer wrapper that reads with DefaultValue and writes through SetInt, so caching and
    /// handlers apply per formatted key.
    /// </summary>
    public class _Int : _Object
    {
        public int DefaultValue;

        public _Int(string key, int defaultValue = 0)
        {
            this.key = key;
            DefaultValue = defaultValue;
        }

        public int this[int index]
        {
            get
            {
                return GetInt(GetKey(index), DefaultValue);
            }
            set
            {
                SetInt(GetKey(index), value);
            }
        }
    }

    /// <summary>
    /// Like _Int but for long values stored through GetLong and SetLong.
    /// </summary>
    public class _Long : _Object
    {
        public long DefaultValue;

        public _Long(string key, long defaultValue = 0)
        {
            this.key = key;
            DefaultValue = defaultValue;
        }

        public long this[int index]
        {
            get
            {
                return GetLong(GetKey(index), DefaultValue);
            }
            set
            {
                SetLong(GetKey(index), value);
            }
        }
    }


    /// <summary>
    /// Like _Int for floats; writes raise float handlers as well.
    /// </summary>
    public class _Float : _Object
    {
        public float DefaultValue;

        public _Float(string key, float defaultValue = 0)
        {
            this.key = key;
            DefaultValue = defaultValue;
        }

        public float this[int index]
        {
            get
            {
                return GetFloat(GetKey(index), DefaultValue);
            }
            set
            {
                SetFloat(GetKey(index), value);
            }
        }
    }

    /// <summary>
    /// Like _Int for bools stored as 1 or 0.
    /// </summary>
    public class _Bool : _Object
    {
        public bool DefaultValue;

        public _Bool(string key, bool defaultValue = false)
        {
            this.key = key;
            DefaultValue = defaultValue;
        }

        public bool this[int index]
        {
            get
            {
                return GetBool(GetKey(index), DefaultValue);
            }
            set
            {
                SetBool(GetKey(index), value);
            }
        }
    }

    /// <summary>
    /// Two-level bool grid: the first index picks a _Bool row whose key is this key plus an
    /// underscore and the row number, and the row's own indexer formats that key with the second
    /// index.
    /// </summary>
    public class _Bool2D : _Object
    {
        List<_Bool> list = new List<_Bool>();
        int size;

        public _Bool2D(string key)
        {
            this.key = key;
        }

        public _Bool this[int index]
        {
            get
            {
                // Rows are created lazily up to the requested index and kept, so each row index
                // always returns the same object; size equals list.Count.
                while(size <= index)
                {
                    // Row numbers get at least two digits, e.g. key "s{0}" gives row 2 the key
                    // "s{0}_02", so [2][5] resolves to "s5_02"; row 100 gives "_100".
                    list.Add(new _Bool(key + "_" + size.ToString("00"), false));
                    size++;
                }
                // A negative index skips the loop and makes list[index] throw.
                return list[index];
            }
        }
    }
}
