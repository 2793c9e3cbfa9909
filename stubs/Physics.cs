// Stand-in for the Unity engine's physics (no registry serves Unity): box colliders set by the
// host, raycasts against them, rigidbodies that move, spin and report the collisions that start.
// There is no gravity, mass or collision response.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Acceleration }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public sealed class Collision
    {
        public GameObject gameObject;
    }

    public class Collider : Component { }

    public sealed class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        // The world box that holds this box as its object turns it.
        internal (Vector3 min, Vector3 max) Bounds()
        {
            Quaternion r = transform.rotation;
            Vector3 c = transform.position + r * center, e = Vector3.zero;
            foreach (Vector3 half in new[] { new Vector3(size.x / 2, 0, 0), new Vector3(0, size.y / 2, 0), new Vector3(0, 0, size.z / 2) })
            {
                Vector3 h = r * half;
                e += new Vector3(Math.Abs(h.x), Math.Abs(h.y), Math.Abs(h.z));
            }
            return (c - e, c + e);
        }
    }

    public sealed class Rigidbody : Component
    {
        public Vector3 angularVelocity;
        public float maxAngularVelocity = 7;
        Vector3? target;

        // The body moves there in the next physics step.
        public void MovePosition(Vector3 position) => target = position;

        // Torque about the body's own axes, as a change of angular velocity.
        public void AddRelativeTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += transform.rotation * torque * Time.deltaTime;
            if (angularVelocity.magnitude > maxAngularVelocity)
                angularVelocity = angularVelocity.normalized * maxAngularVelocity;
        }

        internal void Step()
        {
            if (target.HasValue)
                transform.position = target.Value;
            target = null;
            transform.rotation = Quaternion.Euler(angularVelocity * (Time.deltaTime * Mathf.Rad2Deg)) * transform.rotation;
        }
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> touching = new HashSet<(BoxCollider, BoxCollider)>();

        static IEnumerable<BoxCollider> Colliders() =>
            Engine.objects.Where(o => o.activeInHierarchy).SelectMany(o => o.components.OfType<BoxCollider>());

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (BoxCollider c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                (Vector3 min, Vector3 max) = c.Bounds();
                // near starts at 0, so a ray that begins inside a box hits it at its own origin.
                // Unity's Physics.Raycast does not detect colliders that contain the ray's origin.
                // The box tested is also the world-axis box around the turned box, not the turned
                // box that Unity tests.
                float near = 0, far = best;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i];
                    if (Math.Abs(d) < 1e-9f)
                    {
                        if (o < min[i] || o > max[i])
                            far = -1;
                        continue;
                    }
                    float t1 = (min[i] - o) / d, t2 = (max[i] - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    best = near;
                    hitInfo.point = ray.origin + ray.direction * near;
                }
            }
            return best < maxDistance;
        }

        // Moves the rigidbodies, then sends OnCollisionEnter to both objects of each pair whose
        // boxes started to overlap, where one of them has a rigidbody.
        internal static void Simulate()
        {
            var bodies = Engine.objects.Where(o => o.activeInHierarchy).Select(o => o.GetComponent<Rigidbody>()).Where(r => r != null).ToList();
            bodies.ForEach(r => r.Step());
            var all = Colliders().ToList();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            foreach (BoxCollider a in all.Where(c => c.GetComponent<Rigidbody>() != null))
                foreach (BoxCollider b in all)
                {
                    if (a == b || now.Contains((b, a)) || !Overlap(a.Bounds(), b.Bounds()))
                        continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b)) && !touching.Contains((b, a)))
                    {
                        Enter(a.gameObject, b.gameObject);
                        Enter(b.gameObject, a.gameObject);
                    }
                }
            touching = now;
        }

        static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
            Enumerable.Range(0, 3).All(i => a.min[i] < b.max[i] && b.min[i] < a.max[i]);

        static void Enter(GameObject to, GameObject other)
        {
            foreach (MonoBehaviour m in to.components.OfType<MonoBehaviour>().Where(m => m.live))
                m.Send("OnCollisionEnter", new Collision { gameObject = other });
        }
    }
}
