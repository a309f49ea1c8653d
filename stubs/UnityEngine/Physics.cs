// Stand-in for the Unity engine: a plain physics step. Bodies move by their velocity under gravity;
// box colliders are tested by their world axis-aligned bounds; a new overlap sends OnTriggerEnter
// or OnCollisionEnter, and a solid one pushes the bodies apart and removes their closing speed.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool freezeRotation;
        internal Vector3? target;

        public void MovePosition(Vector3 position) => target = position;
    }

    public class Collider : Component
    {
        public bool isTrigger;
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// A rotated box grows here to the axis-aligned hull of its eight world corners, where
        /// Unity tests the oriented box itself.
        /// </summary>
        internal (Vector3 min, Vector3 max) Bounds()
        {
            Vector3 min = Vector3.one * float.MaxValue, max = Vector3.one * float.MinValue;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) - 0.5f, (i >> 1 & 1) - 0.5f, (i >> 2) - 0.5f);
                Vector3 p = transform.TransformPoint(center + Vector3.Scale(size, corner));
                for (int a = 0; a < 3; a++)
                {
                    min[a] = Math.Min(min[a], p[a]);
                    max[a] = Math.Max(max[a], p[a]);
                }
            }
            return (min, max);
        }
    }

    public class BoxCollider : Collider { }

    public class Collision
    {
        public Vector3 impulse;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
    }

    public static class LayerMask
    {
        public static int NameToLayer(string layerName) => Array.IndexOf(Host.layers, layerName);
        /// <summary>
        /// An unknown name gives -1, and 1 &lt;&lt; -1 is int.MinValue in C#, so the top bit gets
        /// set; Unity's GetMask skips unknown names.
        /// </summary>
        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        static IEnumerable<T> Live<T>() where T : Component => Object.FindObjectsOfType<T>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(origin, direction, out hitInfo, maxDistance, -1);

        /// <summary>A hit at exactly maxDistance counts; a ray that starts inside a box does not hit it.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit { distance = float.MaxValue };
            direction = direction.normalized;
            foreach (var c in Live<Collider>())
            {
                if ((layerMask & 1 << c.gameObject.layer) == 0) continue;
                var (min, max) = c.Bounds();
                float enter = float.MinValue, exit = float.MaxValue;
                for (int a = 0; a < 3; a++)
                {
                    if (Math.Abs(direction[a]) < 1e-6f)
                    {
                        if (origin[a] < min[a] || origin[a] > max[a]) exit = float.MinValue;
                        continue;
                    }
                    float t1 = (min[a] - origin[a]) / direction[a], t2 = (max[a] - origin[a]) / direction[a];
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                }
                if (enter >= 0 && enter <= exit && enter <= maxDistance && enter < hitInfo.distance)
                    hitInfo = new RaycastHit { point = origin + direction * enter, distance = enter, collider = c };
            }
            return hitInfo.collider is not null;
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            foreach (var rb in Live<Rigidbody>())
            {
                var t = rb.transform;
                if (rb.target is Vector3 p) t.position = p;
                rb.target = null;
                if (rb.useGravity) rb.velocity += gravity * dt;
                t.position += rb.velocity * dt;
                if (!rb.freezeRotation && rb.angularVelocity.sqrMagnitude > 0)
                    t.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
            }

            var shapes = Live<Collider>().Select(c => (c, body: c.GetComponentInParent<Rigidbody>(), box: c.Bounds())).ToList();
            var touching = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < shapes.Count; i++)
            {
                var (ca, a, boxA) = shapes[i];
                if (a is null) continue;
                for (int j = 0; j < shapes.Count; j++)
                {
                    var (cb, b, boxB) = shapes[j];
                    if (b == a || b is not null && j < i) continue;
                    var overlap = Vector3.zero;
                    for (int k = 0; k < 3; k++)
                        overlap[k] = Math.Min(boxA.max[k], boxB.max[k]) - Math.Max(boxA.min[k], boxB.min[k]);
                    // Resting contact (touching within a hundredth) does not count as a new hit.
                    if (Math.Min(overlap.x, Math.Min(overlap.y, overlap.z)) < -0.01f) continue;
                    touching.Add((ca, cb));
                    // Only OnTriggerEnter and OnCollisionEnter are ever sent in this stub; Unity
                    // also sends Stay and Exit messages.
                    bool fresh = !contacts.Contains((ca, cb));
                    if (ca.isTrigger || cb.isTrigger)
                    {
                        if (fresh) Hit(ca, cb, "OnTriggerEnter", cb, ca);
                        continue;
                    }

                    int axis = overlap.x < overlap.y ? (overlap.x < overlap.z ? 0 : 2) : (overlap.y < overlap.z ? 1 : 2);
                    var n = Vector3.zero;
                    n[axis] = boxA.min[axis] + boxA.max[axis] >= boxB.min[axis] + boxB.max[axis] ? 1 : -1;
                    float invA = 1 / a.mass, invB = b is null ? 0 : 1 / b.mass;
                    Vector3 relative = a.velocity - (b is null ? Vector3.zero : b.velocity);
                    float closing = Math.Max(0, -Vector3.Dot(relative, n));
                    float impulse = closing / (invA + invB);
                    float push = Math.Max(0, overlap[axis]) / (invA + invB);
                    Resolve(a, n, impulse * invA, push * invA);
                    if (b is not null) Resolve(b, -n, impulse * invB, push * invB);
                    if (fresh)
                    {
                        var collision = new Collision { impulse = n * impulse };
                        Hit(ca, cb, "OnCollisionEnter", collision, collision);
                    }
                }
            }
            contacts = touching;
        }

        static void Resolve(Rigidbody body, Vector3 normal, float speed, float distance)
        {
            body.transform.position += normal * distance;
            body.velocity += normal * speed;
            // Friction on the contact: sliding and spinning die away.
            Vector3 along = body.velocity - normal * Vector3.Dot(body.velocity, normal);
            body.velocity -= along * 0.05f;
            body.angularVelocity *= 0.95f;
        }

        static void Hit(Collider a, Collider b, string message, object toA, object toB)
        {
            Host.SendToAll((a.GetComponentInParent<Rigidbody>() ?? (Component)a).gameObject, message, toA);
            Host.SendToAll((b.GetComponentInParent<Rigidbody>() ?? (Component)b).gameObject, message, toB);
        }
    }
}
