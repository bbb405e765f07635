// Stand-in for the Unity engine: the player loop (Engine), Time, Debug, yield instructions and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 30f;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static List<MonoBehaviour> behaviours;
        static readonly List<(Task task, Action then)> later = new List<(Task, Action)>(), none = new List<(Task, Action)>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        internal static readonly HashSet<KeyCode> keysNext = new HashSet<KeyCode>(), keysNow = new HashSet<KeyCode>();
        internal static int deferred, pendingScene = -1;
        internal static AsyncOperation pendingOp;
        public static bool QuitRequested { get; internal set; }
        public static List<string> Errors { get; } = new List<string>();

        // Raised first by Reset, so that stand-ins drop static state (event handlers) as a process end would.
        public static event Action Resetting;

        public static void Reset()
        {
            Resetting?.Invoke();
            foreach (var g in objects.ToList()) { foreach (var c in g.components) c.destroyed = true; g.destroyed = true; }
            objects.Clear(); destroyQueue.Clear(); routines.Clear(); Dirty(); keysNext.Clear(); keysNow.Clear(); Physics.bodies.Clear();
            lock (later) later.Clear();
            Errors.Clear();
            QuitRequested = false;
            deferred = 0; pendingScene = -1; pendingOp = null;
            Time.frameCount = 0;
            PlayerPrefs.Flush();
            PlayerPrefs.Load();
        }

        public static void RegisterScene(int index, string name, Action build) => scenes[index] = (name, build);
        internal static int SceneIndex(string name) => scenes.First(s => s.Value.name == name).Key;

        public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

        public static IEnumerable<GameObject> Roots() => objects.Where(g => g.transform.parent == null && !g.prefab && !g.destroyed).ToList();

        public static void PressKey(KeyCode key) => keysNext.Add(key);

        // The app goes to the background (or comes back): OnApplicationPause(paused) on every active script.
        public static void Pause(bool paused)
        {
            foreach (var b in Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToList())
                Guard(() => b.GetType().GetMethod("OnApplicationPause", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, new[] { typeof(bool) })
                    ?.Invoke(b, new object[] { paused }));
        }

        public static void Later(Action action) { lock (later) later.Add((null, action)); }
        public static void After(Task task, Action then) { lock (later) later.Add((task, then)); }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Ceiling(seconds / FrameTime - 1e-3); i < n; i++) Step();
        }

        public static void Step()
        {
            keysNow.Clear(); keysNow.UnionWith(keysNext); keysNext.Clear();
            if (pendingScene >= 0) LoadPending();
            List<(Task task, Action then)> due;
            lock (later) { due = later.Count == 0 ? none : later.ToList(); later.Clear(); }
            foreach (var (task, then) in due)
                Guard(() => { if (task != null) try { task.Wait(TimeSpan.FromSeconds(10)); } catch (AggregateException) { } then(); });
            Physics.Simulate();
            var live = Behaviours();
            foreach (var b in live) if (!b.started && b.awoken && b.isActiveAndEnabled) { b.started = true; Lifecycle.Call(b, "Start"); }
            foreach (var (b, a) in updaters) if (b.started && b.isActiveAndEnabled && !b.destroyed) Guard(a);
            Resume(false);
            foreach (var (b, a) in lateUpdaters) if (b.started && b.isActiveAndEnabled && !b.destroyed) Guard(a);
            Resume(true);
            foreach (var o in destroyQueue.ToList()) Lifecycle.Kill(o);
            destroyQueue.Clear();
            Time.frameCount++;
        }

        internal static void Dirty() => behaviours = null;
        // The components not yet started, and those with an Update or LateUpdate, listed again when objects change.
        static List<(MonoBehaviour, Action)> updaters, lateUpdaters;
        static List<MonoBehaviour> Behaviours()
        {
            if (behaviours != null) { behaviours.RemoveAll(b => b.started); return behaviours; }
            var all = Roots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(true)).ToList();
            updaters = Callers(all, "Update");
            lateUpdaters = Callers(all, "LateUpdate");
            return behaviours = all.Where(b => !b.started && new[] { "Start", "Update", "LateUpdate" }.Any(n => Lifecycle.Find(b.GetType(), n) != null)).ToList();
        }

        static List<(MonoBehaviour, Action)> Callers(List<MonoBehaviour> all, string name) =>
            all.Select(b => (b, m: Lifecycle.Find(b.GetType(), name))).Where(x => x.m != null)
                .Select(x => (x.b, x.m.ReturnType == typeof(void) ? (Action)x.m.CreateDelegate(typeof(Action), x.b) : () => Lifecycle.Call(x.b, name))).ToList();

        static void Resume(bool endOfFrame)
        {
            if (routines.Count == 0) return;
            foreach (var c in routines.ToArray())
                if (!c.done && c.Ready(endOfFrame)) c.Resume();
        }

        static void Guard(Action a) { try { a(); } catch (Exception e) { Debug.LogException(e); } }

        static void LoadPending()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (var r in Roots()) if (!r.keep) Lifecycle.Kill(r);
            int first = objects.Count;
            deferred++;
            try { scenes[index].build(); } catch (Exception e) { Debug.LogException(e); }
            finally { deferred--; }
            var made = objects.Skip(first).Where(g => g.transform.parent == null).ToList();
            foreach (var g in made) Lifecycle.AfterDeserialize(g);
            foreach (var g in made) Lifecycle.Sync(g);
            if (pendingOp != null) { pendingOp.isDone = true; pendingOp.progress = 1; pendingOp = null; }
        }
    }

    public static class Time
    {
        /// <summary>
        /// Unlike Unity, time advances only with frames at a fixed 1/30 s each, so frame 45 gives
        /// 1.5 s whatever the wall-clock time.
        /// </summary>
        public static float time => (float)(frameCount * (double)Engine.FrameTime);
        /// <summary>
        /// Unity counts real wall-clock seconds here; this stub returns the frame-based game time.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static float deltaTime => Engine.FrameTime;
        /// <summary>
        /// Fixed at the frame time and read-only, whereas Unity defaults to 0.02 s and lets it be
        /// set.
        /// </summary>
        public static float fixedDeltaTime => Engine.FrameTime;
        public static int frameCount { get; internal set; }
    }

    public static class Debug
    {
        static void Write(string prefix, object message, bool error)
        {
            Console.Out.WriteLine(prefix + message);
            if (error) Engine.Errors.Add(message?.ToString());
        }
        public static void Log(object message) => Write("[log] ", message, false);
        public static void LogWarning(object message) => Write("[warn] ", message, false);
        public static void LogError(object message) => Write("[error] ", message, true);
        public static void LogException(Exception e) =>
            Write("[error] ", e.GetType().Name + ": " + e.Message + " " + e.StackTrace?.Split('\n')[0].Trim(), true);
    }

    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        internal float until;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int index) => Engine.pendingScene = index;
        public static AsyncOperation LoadSceneAsync(string name) => LoadSceneAsync(Engine.SceneIndex(name));
        public static AsyncOperation LoadSceneAsync(int index)
        {
            LoadScene(index);
            // The scene loads whole on the next Step, with progress going straight from 0 to 1,
            // unlike Unity, which can report progress in between.
            return Engine.pendingOp = new AsyncOperation();
        }
    }
}
