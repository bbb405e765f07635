// Stand-in for the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and the script lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        static int nextId;
        readonly int id = ++nextId;
        internal bool destroyed;
        string objName;
        public virtual string name { get => objName; set => objName = value; }
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => id;
        static bool Dead(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b) => Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !Dead(o);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent);
        public static void Destroy(Object obj) { if (obj) Engine.destroyQueue.Add(obj); }
        public static void DontDestroyOnLoad(Object target)
        {
            var g = target as GameObject ?? (target as Component)?.gameObject;
            // Here a child's whole tree is kept by marking its root, whereas Unity warns that this
            // only works for root objects.
            if (g) g.transform.root.gameObject.keep = true;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// Only components are searched, so FindObjectsOfType&lt;GameObject&gt;() gives an empty
        /// array here, whereas Unity returns the active game objects.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            Engine.Roots().SelectMany(r => r.GetComponentsInChildren<Component>()).OfType<T>().ToArray();
    }

    public class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject => go;
        public Transform transform => go.transform;
        public string tag { get => go.tag; set => go.tag = value; }
        public override string name { get => go.name; set => go.name = value; }
        public T GetComponent<T>() => go.GetComponent<T>();
        public Component GetComponent(Type type) => go.GetComponent(type);
        public T[] GetComponents<T>() => go.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => go.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        internal bool on = true;
        public bool enabled { get => on; set { if (on == value) return; on = value; Lifecycle.Sync(go); } }
        public bool isActiveAndEnabled => on && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, enabledSent, started;
        internal readonly List<Coroutine> routines = new List<Coroutine>();

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
            var c = new Coroutine(this, routine);
            routines.Add(c);
            Engine.routines.Add(c);
            c.Resume();
            return c;
        }
        public void StopAllCoroutines() { foreach (var c in routines.ToList()) c.Stop(); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, keep, prefab;
        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws for a tag that is not defined in
        /// the tag manager.
        /// </summary>
        public string tag = "Untagged";
        public int layer;
        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] types)
        {
            this.name = name;
            Engine.objects.Add(this);
            Engine.Dirty();
            // Every object gets a RectTransform as its transform here, whereas Unity gives a plain
            // Transform to objects that are not UI.
            var t = new RectTransform { go = this };
            components.Add(t);
            foreach (var type in types) AddComponent(type);
        }
        public Transform transform => (Transform)components[0];
        public GameObject gameObject => this;
        public bool activeSelf => self;
        public bool activeInHierarchy
        {
            get { for (var t = transform; t is not null; t = t.parentT) if (!t.go.self) return false; return true; }
        }
        internal bool Live => !destroyed && !transform.root.gameObject.prefab;
        public void SetActive(bool value) { if (self == value) return; self = value; Lifecycle.Sync(this); }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform) || type == typeof(RectTransform)) return transform;
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var need in new[] { r.m_Type0, r.m_Type1 }) if (need != null && GetComponent(need) == null) AddComponent(need);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = this;
            components.Add(c);
            Engine.Dirty();
            Lifecycle.Sync(this);
            return c;
        }
        public T GetComponent<T>() { foreach (var c in components) if (c is T t) return t; return default; }
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.Tree().Where(t => includeInactive || t.gameObject.activeInHierarchy).SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>() => GetComponentsInParent<T>().FirstOrDefault();
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            for (var t = transform; t != null; t = t.parent)
                if (includeInactive || t.gameObject.activeInHierarchy) list.AddRange(t.gameObject.components.OfType<T>());
            return list.ToArray();
        }
    }

    public class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
        internal void Stop() { done = true; owner.routines.Remove(this); Engine.routines.Remove(this); }
        /// <summary>
        /// WaitForFixedUpdate falls to the default case and resumes after the next frame's Update,
        /// whereas Unity resumes it after FixedUpdate.
        /// </summary>
        internal bool Ready(bool endOfFrame) => wait switch
        {
            WaitForEndOfFrame => endOfFrame,
            _ when endOfFrame => false,
            WaitForSeconds w => Time.time + 1e-4f >= w.until,
            Coroutine c => c.done,
            AsyncOperation op => op.isDone,
            _ => frame < Time.frameCount,
        };
        internal void Resume()
        {
            try
            {
                while (!done)
                {
                    var top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        if (stack.Count == 0) { Stop(); return; }
                        continue;
                    }
                    var y = top.Current;
                    if (y is IEnumerator nested) { stack.Push(nested); continue; }
                    if (y is WaitForSeconds w) w.until = Time.time + w.seconds;
                    wait = y;
                    frame = Time.frameCount;
                    return;
                }
            }
            catch (Exception e) { Stop(); Debug.LogException(e); }
        }
    }

    static class Lifecycle
    {
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static MethodInfo Find(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == 0);
            return methods[(type, name)] = m;
        }
        internal static void Call(MonoBehaviour c, string name)
        {
            var m = Find(c.GetType(), name);
            if (m == null) return;
            try
            {
                var r = m.Invoke(c, null);
                if (r is IEnumerator e && c.gameObject.activeInHierarchy) c.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        // Brings every component of the object's tree in line with its active/enabled state.
        internal static void Sync(GameObject g)
        {
            if (Engine.deferred > 0 || g.destroyed) return;
            foreach (var t in g.transform.Tree().ToList())
            {
                var o = t.gameObject;
                bool live = o.Live && o.activeInHierarchy;
                foreach (var c in o.components.OfType<MonoBehaviour>().ToList())
                {
                    if (c.destroyed) continue;
                    if (live && !c.awoken) { c.awoken = true; Call(c, "Awake"); }
                    bool on = live && c.enabled;
                    if (on && !c.enabledSent) { c.enabledSent = true; Call(c, "OnEnable"); }
                    else if (!on && c.enabledSent) { c.enabledSent = false; Call(c, "OnDisable"); }
                    if (!live) c.StopAllCoroutines();
                }
            }
        }

        internal static void AfterDeserialize(GameObject g)
        {
            foreach (var c in g.GetComponentsInChildren<ISerializationCallbackReceiver>(true))
                try { c.OnAfterDeserialize(); } catch (Exception e) { Debug.LogException(e); }
        }

        internal static void Kill(Object obj)
        {
            if (!obj) return;
            Engine.Dirty();
            if (obj is GameObject g)
            {
                foreach (var t in g.transform.Tree().Reverse().ToList()) KillOne(t.gameObject);
                g.transform.parent?.children.Remove(g.transform);
            }
            else if (obj is Component c && !(c is Transform))
            {
                if (c is MonoBehaviour m) Down(m);
                c.go.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }
        static void KillOne(GameObject g)
        {
            foreach (var m in g.components.OfType<MonoBehaviour>().ToList()) Down(m);
            foreach (var c in g.components) c.destroyed = true;
            g.destroyed = true;
            Engine.objects.Remove(g);
        }
        static void Down(MonoBehaviour m)
        {
            m.StopAllCoroutines();
            if (m.enabledSent) { m.enabledSent = false; Call(m, "OnDisable"); }
            if (m.awoken) Call(m, "OnDestroy");
        }
    }
}
