// Stand-in for the Unity engine: serialized fields, Object.Instantiate's tree cloning and JsonUtility.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    static class Serial
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<(Type, bool), FieldInfo[]> cache = new Dictionary<(Type, bool), FieldInfo[]>();

        // Unity's rule: public or [SerializeField], not static/readonly/[NonSerialized], of a serializable type.
        // Engine types (this assembly) keep all their fields, since their state lives in private fields.
        internal static FieldInfo[] Fields(Type type, bool objects)
        {
            if (cache.TryGetValue((type, objects), out var f)) return f;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                list.InsertRange(0, t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => !x.IsInitOnly && !x.IsDefined(typeof(NonSerializedAttribute)) && (t.Assembly == engine && objects || x.IsPublic || x.IsDefined(typeof(SerializeField)))
                        && Ok(x.FieldType, objects)));
            return cache[(type, objects)] = list.ToArray();
        }

        static bool Ok(Type t, bool objects)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return objects;
            var e = Element(t);
            if (e != null) return Element(e) == null && Ok(e, objects);
            if (t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition || t.IsPointer) return false;
            return t.Assembly == engine || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? "").StartsWith("System");
        }

        internal static Type Element(Type t) =>
            t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        internal static object Create(Type t) =>
            t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true) : RuntimeHelpers.GetUninitializedObject(t);

        internal static object Copy(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var n) ? n : o;
                // Delegate fields are copied here, with targets inside the cloned tree moved to
                // their clones, while Unity's serializer skips plain delegate fields, which stay
                // unset in a clone.
                case Delegate d:
                    return Delegate.Combine(d.GetInvocationList().Select(x => x.Target is Object t && map.TryGetValue(t, out var nt)
                        ? Delegate.CreateDelegate(x.GetType(), nt, x.Method) : x).ToArray());
                case string _: return v;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) arr.SetValue(Copy(a.GetValue(i), map), i);
                    return arr;
                case IList l when Element(v.GetType()) != null:
                    var list = (IList)Activator.CreateInstance(v.GetType());
                    foreach (var x in l) list.Add(Copy(x, map));
                    return list;
            }
            var type = v.GetType();
            if (type.IsPrimitive || type.IsEnum) return v;
            var c = Create(type);
            foreach (var f in Fields(type, true)) f.SetValue(c, Copy(f.GetValue(v), map));
            return c;
        }
    }

    static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent) where T : Object
        {
            var root = original as GameObject ?? (original as Component)?.gameObject ?? throw new ArgumentException("Instantiate: not a GameObject or Component", nameof(original));
            var map = new Dictionary<Object, Object>();
            Engine.deferred++;
            try
            {
                foreach (var t in root.transform.Tree())
                {
                    var s = t.gameObject;
                    var g = new GameObject(s == root ? s.name + "(Clone)" : s.name) { tag = s.tag, layer = s.layer };
                    g.self = s.self;
                    map[s] = g;
                    map[t] = g.transform;
                    foreach (var c in s.components.Skip(1))
                    {
                        var n = (Component)Activator.CreateInstance(c.GetType(), true);
                        n.go = g;
                        if (c is Behaviour b) ((Behaviour)n).on = b.on;
                        g.components.Add(n);
                        map[c] = n;
                    }
                    if (t != root.transform) { var p = (Transform)map[t.parent]; g.transform.parentT = p; p.children.Add(g.transform); }
                }
                foreach (var (s, n) in map.Select(p => (p.Key, p.Value)).ToList())
                    if (s is Component)
                        foreach (var f in Serial.Fields(s.GetType(), true)) f.SetValue(n, Serial.Copy(f.GetValue(s), map));
                if (parent != null) ((GameObject)map[root]).transform.SetParent(parent, false);
            }
            finally { Engine.deferred--; }
            var top = (GameObject)map[root];
            if (Engine.deferred == 0) { Lifecycle.AfterDeserialize(top); Lifecycle.Sync(top); }
            return (T)map[original];
        }
    }

    public static class JsonUtility
    {
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        static readonly JsonSerializerOptions text = new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// <summary>
        /// Neither writing nor reading calls the ISerializationCallbackReceiver methods, which
        /// Unity's JsonUtility calls before serializing and after deserializing.
        /// </summary>
        public static string ToJson(object obj)
        {
            if (obj == null) return "";
            var sb = new StringBuilder();
            Write(sb, obj, obj.GetType());
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v, Type t)
        {
            if (t == typeof(string)) sb.Append(JsonSerializer.Serialize((string)v ?? "", text));
            else if (t == typeof(bool)) sb.Append((bool)v ? "true" : "false");
            else if (t.IsEnum) sb.Append(Convert.ToInt64(v));
            else if (t == typeof(float)) sb.Append(((float)v).ToString("R", inv));
            else if (t == typeof(double)) sb.Append(((double)v).ToString("R", inv));
            else if (t.IsPrimitive) sb.Append(Convert.ToString(v, inv));
            else if (Serial.Element(t) is Type e)
            {
                sb.Append('[');
                bool first = true;
                foreach (var x in (IEnumerable)v ?? new object[0]) { if (!first) sb.Append(','); first = false; Write(sb, x, e); }
                sb.Append(']');
            }
            else
            {
                v ??= Serial.Create(t);
                sb.Append('{');
                bool first = true;
                foreach (var f in Serial.Fields(t, false))
                {
                    if (!first) sb.Append(',');
                    first = false;
                    sb.Append(JsonSerializer.Serialize(f.Name)).Append(':');
                    Write(sb, f.GetValue(v), f.FieldType);
                }
                sb.Append('}');
            }
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));
        /// <summary>
        /// Any type is created here, including a MonoBehaviour or ScriptableObject, for which
        /// Unity's FromJson throws an ArgumentException.
        /// </summary>
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            return Read(Parse(json), type, null);
        }

        static JsonElement Parse(string json)
        {
            try { using var doc = JsonDocument.Parse(json); return doc.RootElement.Clone(); }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
        }

        static object Read(JsonElement e, Type t, object existing)
        {
            if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
            if (t == typeof(bool)) return e.GetBoolean();
            if (t.IsEnum) return Enum.ToObject(t, e.GetInt64());
            if (t.IsPrimitive) return Convert.ChangeType(e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText(), t, inv);
            if (Serial.Element(t) is Type el)
            {
                var items = e.EnumerateArray().Select(x => Read(x, el, null)).ToList();
                if (t.IsArray) { var a = Array.CreateInstance(el, items.Count); for (int i = 0; i < a.Length; i++) a.SetValue(items[i], i); return a; }
                var list = (IList)Activator.CreateInstance(t);
                foreach (var x in items) list.Add(x);
                return list;
            }
            var obj = existing ?? Serial.Create(t);
            foreach (var f in Serial.Fields(t, false))
                if (e.TryGetProperty(f.Name, out var p) && p.ValueKind != JsonValueKind.Null)
                    try { f.SetValue(obj, Read(p, f.FieldType, f.FieldType.IsValueType ? null : f.GetValue(obj))); }
                    catch (Exception x) when (x is InvalidOperationException || x is FormatException || x is OverflowException) { }
            return obj;
        }
    }
}
