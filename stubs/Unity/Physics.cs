// Stand-in for the Unity engine: the die's physics (Rigidbody that settles on a random face, colliders, Physics.Raycast, LayerMask).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        internal const float SettleTime = 1.5f;
        [System.NonSerialized] Vector3 v, av;
        [System.NonSerialized] internal float sleepAt;
        [System.NonSerialized] internal bool awake;
        [System.NonSerialized] internal Collider face;
        public Vector3 velocity { get => awake ? v : Vector3.zero; set { v = value; WakeUp(); } }
        public Vector3 angularVelocity { get => awake ? av : Vector3.zero; set { av = value; WakeUp(); } }
        public bool IsSleeping() => !awake;
        void WakeUp() { awake = true; sleepAt = Time.time + SettleTime; if (!Physics.bodies.Contains(this)) Physics.bodies.Add(this); }
        internal void Sleep() { awake = false; v = av = Vector3.zero; }
    }

    public class Collider : Component
    {
        public bool enabled = true;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }
    public class BoxCollider : Collider { public Vector3 size = Vector3.one; }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public static class LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        /// <summary>
        /// An unknown name is appended and given the next index here, while Unity returns -1 for a
        /// layer name it does not define.
        /// </summary>
        public static int NameToLayer(string name)
        {
            if (!names.Contains(name)) names.Add(name);
            return names.IndexOf(name);
        }
    }

    public static class Physics
    {
        internal static readonly List<Rigidbody> bodies = new List<Rigidbody>();

        // Awake bodies settle after SettleTime; a body with face colliders then shows one of them, picked at random.
        internal static void Simulate()
        {
            // Unity simulates forces and contacts, but this stub puts each awake body to sleep
            // SettleTime after its last velocity set and picks a random enabled child collider as
            // its face.
            foreach (var b in bodies.ToList())
            {
                if (!b) { bodies.Remove(b); continue; }
                if (!b.awake || Time.time < b.sleepAt) continue;
                b.Sleep();
                bodies.Remove(b);
                var faces = b.GetComponentsInChildren<Collider>().Where(c => c.enabled && c.gameObject != b.gameObject).ToArray();
                b.face = faces.Length > 0 ? faces[Random.Range(0, faces.Length)] : null;
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = ~0)
        {
            hitInfo = default;
            var dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                var body = c.attachedRigidbody;
                if (!c.enabled || (layerMask & 1 << c.gameObject.layer) == 0 || (body != null && body.gameObject != c.gameObject && c != (body.face ?? c))) continue;
                var center = c.transform.position;
                float along = Vector3.Dot(center - origin, dir);
                // Every collider is tested as a sphere of half its largest lossy scale, ignoring
                // BoxCollider size, unlike Unity's shape tests.
                float radius = 0.5f * Mathf.Max(Mathf.Abs(c.transform.lossyScale.x), Mathf.Max(Mathf.Abs(c.transform.lossyScale.y), Mathf.Abs(c.transform.lossyScale.z)));
                if (along < 0 || (origin + dir * along - center).magnitude > radius) continue;
                float dist = Mathf.Max(0, along - radius);
                if (dist > best) continue;
                best = dist; found = true;
                hitInfo = new RaycastHit { collider = c, distance = dist, point = origin + dir * dist };
            }
            return found;
        }
    }
}
