// Stand-in for the Unity engine (not Unity itself): colliders as boxes (axis-aligned) and spheres,
// ray and overlap queries, rigidbodies that move under gravity with no collision response, contact
// messages, and a CharacterController that stands on what lies under it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;
        internal Vector3 Center => transform.position;
        internal virtual float Radius => -1;
        internal virtual Vector3 Half => Vector3.one * Radius;
        internal bool Live => this && enabled && gameObject.InScene && gameObject.activeInHierarchy;
        internal Vector3 Closest(Vector3 p) => Radius < 0 ? Vector3.Clamp(p, Center - Half, Center + Half)
            : Center + (p - Center).normalized * Math.Min(Radius, Vector3.Distance(p, Center));

        internal bool Overlaps(Collider o) =>
            Radius >= 0 ? Vector3.Distance(o.Closest(Center), Center) <= Radius
            : o.Radius >= 0 ? o.Overlaps(this)
            : Math.Abs(Center.x - o.Center.x) <= Half.x + o.Half.x && Math.Abs(Center.y - o.Center.y) <= Half.y + o.Half.y
              && Math.Abs(Center.z - o.Center.z) <= Half.z + o.Half.z;

        // Distance along the ray to where it enters the collider; -1 for a miss or a ray that starts inside.
        internal float Enter(Vector3 o, Vector3 d)
        {
            if (Radius >= 0)
            {
                var oc = o - Center;
                float b = Vector3.Dot(oc, d), disc = b * b - Vector3.Dot(oc, oc) + Radius * Radius;
                return disc < 0 || -b - MathF.Sqrt(disc) < 0 ? -1 : -b - MathF.Sqrt(disc);
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, lo = { Center.x - Half.x, Center.y - Half.y, Center.z - Half.z },
                hi = { Center.x + Half.x, Center.y + Half.y, Center.z + Half.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(ds[i]) < 1e-9) { if (os[i] < lo[i] || os[i] > hi[i]) return -1; continue; }
                float t1 = (lo[i] - os[i]) / ds[i], t2 = (hi[i] - os[i]) / ds[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            return near > far || near < 0 ? -1 : near;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;
        internal override Vector3 Half => Vector3.Abs(Vector3.Scale(size, transform.lossyScale)) * 0.5f;
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
        /// <summary>
        /// Scales the radius by the x scale alone, where Unity uses the largest of the three scale
        /// components.
        /// </summary>
        internal override float Radius => radius * Vector3.Abs(transform.lossyScale).x;
    }

    // Treated as a sphere of its radius.
    public class CapsuleCollider : Collider
    {
        public float radius = 0.5f;
        internal override float Radius => radius * Vector3.Abs(transform.lossyScale).x;
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Transform transform;
    }

    public struct ContactPoint
    {
        public Vector3 point;
    }

    public class Collision
    {
        public GameObject gameObject;
        public ContactPoint[] contacts;
    }

    public class Rigidbody : Component
    {
        public float mass = 1;
        public bool useGravity = true, isKinematic;
        /// <summary>
        /// Step never reads angularVelocity, so bodies here never turn from it, unlike in Unity.
        /// </summary>
        public Vector3 velocity, angularVelocity;

        public void AddForce(Vector3 force, ForceMode mode) => velocity += mode == ForceMode.VelocityChange ? force : force / mass;

        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            var away = transform.position - (explosionPosition - Vector3.up * upwardsModifier);
            // An explosionRadius of zero gives no force here (the falloff turns into zero or NaN),
            // while Unity applies the full force at any distance when the radius is zero.
            float falloff = Math.Max(0, 1 - Vector3.Distance(transform.position, explosionPosition) / explosionRadius);
            AddForce(away.normalized * explosionForce * falloff, mode);
        }
    }

    public class CharacterController : Component
    {
        public float height = 2, radius = 0.5f;

        /// <summary>
        /// Only lifts the character onto the top of colliders below it while it moves down; walls
        /// and ceilings never stop it as they would in Unity, and colliders that carry a Rigidbody
        /// are ignored.
        /// </summary>
        public void Move(Vector3 motion)
        {
            var p = transform.position + motion;
            float foot = transform.position.y - height / 2;
            if (motion.y < 0)
                foreach (var c in Physics.Colliders(~0).Where(c => !c.GetComponent<Rigidbody>() && c.transform.root != transform.root))
                {
                    float top = c.Center.y + c.Half.y;
                    if (Math.Abs(p.x - c.Center.x) <= c.Half.x + radius && Math.Abs(p.z - c.Center.z) <= c.Half.z + radius
                        && top <= foot + 1e-3f && top > p.y - height / 2)
                        p.y = top + height / 2;
                }
            transform.position = p;
        }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        internal static List<Collider> Colliders(int layerMask) =>
            Engine.objects.SelectMany(o => o.components.OfType<Collider>()).Where(c => c.Live && (layerMask & (1 << c.gameObject.layer)) != 0).ToList();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            var d = direction.normalized;
            foreach (var c in Colliders(layerMask))
            {
                float t = c.Enter(origin, d);
                if (t >= 0 && t <= maxDistance)
                {
                    maxDistance = t;
                    hitInfo = new RaycastHit { point = origin + d * t, transform = c.transform };
                }
            }
            return hitInfo.transform is not null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask) =>
            Colliders(layerMask).Where(c => Vector3.Distance(c.Closest(position), position) <= radius).ToArray();

        public static bool CheckSphere(Vector3 position, float radius, int layerMask) => OverlapSphere(position, radius, layerMask).Length > 0;

        // Moves each rigidbody in steps of at most a quarter metre and sends OnCollisionEnter when its
        // collider starts to touch another: to both objects, or to its own alone when the other moves too.
        internal static void Step()
        {
            foreach (var rb in Engine.objects.Where(o => o.InScene && o.activeInHierarchy).SelectMany(o => o.components.OfType<Rigidbody>()).ToList())
            {
                if (rb.isKinematic || !rb) continue;
                if (rb.useGravity) rb.velocity += gravity * Time.deltaTime;
                var move = rb.velocity * Time.deltaTime;
                int steps = Math.Max(1, (int)Math.Ceiling(move.magnitude / 0.25f));
                for (int i = 0; i < steps && rb; i++)
                {
                    rb.transform.position += move / steps;
                    Touch(rb);
                }
            }
        }

        static void Touch(Rigidbody rb)
        {
            var own = rb.gameObject.components.OfType<Collider>().Where(c => c.Live).ToList();
            var now = Colliders(~0).Where(o => o.gameObject != rb.gameObject && own.Any(c => c.Overlaps(o))).ToHashSet();
            var before = Engine.touching.GetValueOrDefault(rb) ?? new HashSet<Collider>();
            Engine.touching[rb] = now;
            foreach (var o in now.Where(o => !before.Contains(o)))
            {
                var point = o.Closest(rb.transform.position);
                Send(rb.gameObject, o.gameObject, point);
                if (!o.GetComponent<Rigidbody>()) Send(o.gameObject, rb.gameObject, point);
            }
        }

        static void Send(GameObject to, GameObject other, Vector3 point)
        {
            var collision = new Collision { gameObject = other, contacts = new[] { new ContactPoint { point = point } } };
            // Skips disabled scripts, whereas Unity sends collision messages to disabled
            // MonoBehaviours as well.
            foreach (var mb in to.components.OfType<MonoBehaviour>().ToList())
                if (mb && mb.enabled) Engine.Send(mb, "OnCollisionEnter", collision);
        }
    }
}
