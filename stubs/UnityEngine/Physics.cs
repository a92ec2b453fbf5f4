// Stand-in for the Unity engine (UnityEngine): colliders with world bounds, raycasts against them, triggers, rigidbodies, wheels, layers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Collider : Component
    {
        public bool enabled = true, isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal bool Live => enabled && gameObject.activeInHierarchy;

        // World axis-aligned box around a local box.
        internal static Bounds Box(Transform t, Vector3 center, Vector3 size)
        {
            var m = t.localToWorldMatrix;
            var e = size * 0.5f;
            Vector3 Row(int i) => new Vector3(Mathf.Abs(m[i, 0]), Mathf.Abs(m[i, 1]), Mathf.Abs(m[i, 2]));
            return new Bounds(m.MultiplyPoint3x4(center), 2 * new Vector3(Vector3.Dot(Row(0), e), Vector3.Dot(Row(1), e), Vector3.Dot(Row(2), e)));
        }

        internal static Bounds Sphere(Transform t, Vector3 center, float radius)
        {
            var s = t.lossyScale;
            float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
            return new Bounds(t.TransformPoint(center), Vector3.one * (2 * r));
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center, size = Vector3.one;
        public override Bounds bounds => Box(transform, center, size);
    }



    public partial class WheelCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        float _spin;
        Vector3 _last;
        bool _seen;

        public override Bounds bounds => Sphere(transform, center, radius);

        // Spins from how far the wheel rolled along its forward axis since the last step.
        internal void Roll()
        {
            var p = transform.position;
            if (_seen) _spin = (_spin + Vector3.Dot(p - _last, transform.forward) / radius * Mathf.Rad2Deg) % 360;
            _last = p;
            _seen = true;
        }

        /// <summary>
        /// Unity also offsets the wheel along its suspension and turns it by the steer angle. Here
        /// the pose is only the collider's center, with the transform's rotation spun about local
        /// X.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            pos = transform.TransformPoint(center);
            quat = transform.rotation * Quaternion.Euler(_spin, 0, 0);
        }
    }

    public partial class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;
        public void Sleep() => velocity = Vector3.zero;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Collider collider;
        public Transform transform
        {
            get
            {
                if (collider == null) return null;
                var r = collider.attachedRigidbody;
                return r != null ? r.transform : collider.transform;
            }
        }
    }

    public static partial class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);
        internal static HashSet<(Collider, Collider)> s_touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = default;
            bool found = false;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                // Rays are tested against each collider's world bounds box, not against its true
                // shape as in Unity.
                if (!c.Live || (layerMask & 1 << c.gameObject.layer) == 0 || !Hit(ray, c.bounds, out float t) || t > maxDistance) continue;
                maxDistance = t;
                found = true;
                hitInfo = new RaycastHit { point = ray.GetPoint(t), collider = c };
            }
            return found;
        }

        // Slab test; a ray that starts inside the box does not hit it.
        static bool Hit(Ray ray, Bounds b, out float t)
        {
            float t0 = float.NegativeInfinity, t1 = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                if (Mathf.Abs(d) < 1e-9f)
                {
                    if (o < lo || o > hi) { t = 0; return false; }
                    continue;
                }
                float a = ((d > 0 ? lo : hi) - o) / d, c = ((d > 0 ? hi : lo) - o) / d;
                t0 = Mathf.Max(t0, a);
                t1 = Mathf.Min(t1, c);
            }
            t = t0;
            return t0 <= t1 && t0 >= 0;
        }

        // Called by the frame loop after LateUpdate: moves rigidbodies, rolls wheels, sends trigger enter/exit.
        internal static void Step()
        {
            // Physics steps once per frame by Time.deltaTime, not on Unity's fixed timestep.
            // Bodies keep a constant velocity with no gravity or collisions, while Unity applies
            // gravity by default.
            float dt = Time.deltaTime;
            foreach (var r in Object.FindObjectsOfType<Rigidbody>())
                if (!r.isKinematic) r.transform.position += r.velocity * dt;
            foreach (var w in Object.FindObjectsOfType<WheelCollider>())
                if (w.enabled) w.Roll();

            var live = Array.FindAll(Object.FindObjectsOfType<Collider>(), c => c.Live);
            var bounds = Array.ConvertAll(live, c => c.bounds);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Length; i++)
                for (int j = i + 1; j < live.Length; j++)
                {
                    Collider a = live[i], b = live[j];
                    // No Rigidbody is needed here, while Unity sends trigger messages only if one
                    // of the pair has one. OnTriggerStay is never sent, unlike in Unity.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && bounds[i].Intersects(bounds[j]))
                    {
                        var ra = a.attachedRigidbody;
                        if (ra == null || ra != b.attachedRigidbody) now.Add(a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a));
                    }
                }
            var before = s_touching;
            s_touching = now;
            foreach (var p in now)
                if (!before.Contains(p)) Send(p, "OnTriggerEnter");
            foreach (var p in before)
                if (!now.Contains(p) && Array.IndexOf(live, p.Item1) >= 0 && Array.IndexOf(live, p.Item2) >= 0) Send(p, "OnTriggerExit");
        }

        static void Send((Collider, Collider) p, string message)
        {
            To(p.Item1, message, p.Item2);
            To(p.Item2, message, p.Item1);
        }

        static void To(Collider c, string message, Collider other)
        {
            if (c == null) return;
            c.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
            var r = c.attachedRigidbody;
            if (r != null && r.gameObject != c.gameObject) r.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }

    public struct LayerMask
    {
        /// <summary>
        /// Only Unity's built-in layer names are known, so names set up in a project's layer
        /// settings give -1.
        /// </summary>
        internal static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI",
            "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int intVal) => new LayerMask { value = intVal };
        public static int NameToLayer(string layerName) => string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (var n in layerNames)
            {
                int l = NameToLayer(n);
                if (l >= 0) mask |= 1 << l;
            }
            return mask;
        }
    }
}
