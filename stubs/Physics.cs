// Stand-in for Unity's physics (UnityEngine): box colliders for ray queries (turned as their
// transform) and sphere queries (axis-aligned), and rigidbodies that move by their velocity.
// Contacts are sent by the host.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public class Collider : Component
    {
    }

    // A box at its transform's position, sized by its lossyScale; only rays see its rotation.
    public class BoxCollider : Collider
    {
        /// <summary>
        /// The box is always one unit, scaled by lossyScale and centred on the transform, whereas
        /// Unity's BoxCollider has its own center and size.
        /// </summary>
        internal Vector3 Min => transform.position - Half;
        internal Vector3 Max => transform.position + Half;
        Vector3 Half
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) / 2;
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float height { get; set; } = 2;
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezePosition = 14,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public class Rigidbody : Component
    {
        Vector3 force;
        Vector3? moveTo;

        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        // Takes effect at the next step, as the physics engine moves the body.
        public void MovePosition(Vector3 position) => moveTo = position;

        /// <summary>
        /// The rotation is applied at once, while MovePosition waits for the next step; Unity's
        /// MoveRotation takes effect at the physics step.
        /// </summary>
        public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;

        // With a mass of 1 the force changes the velocity at the next step.
        public void AddForceAtPosition(Vector3 force, Vector3 position) => this.force += force;

        internal void Move(float dt)
        {
            if (moveTo.HasValue)
                transform.position = moveTo.Value;
            moveTo = null;
            // useGravity is never read and bodies pass through colliders, whereas Unity adds
            // gravity when it is set and stops bodies at colliders.
            velocity += force * dt;
            force = Vector3.zero;
            Vector3 step = velocity * dt;
            if ((constraints & RigidbodyConstraints.FreezePositionX) != 0)
                step.x = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionY) != 0)
                step.y = 0;
            if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0)
                step.z = 0;
            transform.position += step;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal)
        {
            this.point = point;
            this.normal = normal;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    // Built by the host for OnCollision messages.
    public class Collision
    {
        readonly ContactPoint[] contacts;

        public Collision(GameObject gameObject, params ContactPoint[] contacts)
        {
            this.gameObject = gameObject;
            this.contacts = contacts;
        }

        public GameObject gameObject { get; }

        public ContactPoint GetContact(int index) => contacts[index];
    }

    public static class Physics
    {
        const int DefaultLayers = ~(1 << 2);

        /// <summary>
        /// Only box colliders are gathered, so capsules are never hit by rays or spheres, unlike
        /// Unity's queries.
        /// </summary>
        static BoxCollider[] Boxes(int layerMask) => Host.Objects.Where(go => go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
            .SelectMany(go => go.components.OfType<BoxCollider>()).ToArray();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) =>
            Raycast(origin, direction, out hitInfo, maxDistance, DefaultLayers);

        // The nearest box on the ray; a box that holds the origin is not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            Vector3 d = direction.normalized;
            bool hit = false;
            foreach (BoxCollider box in Boxes(layerMask))
            {
                // The ray is taken into the box's own frame, so a turned box (a slope) is hit as it
                // stands.
                Quaternion turn = box.transform.rotation, back = Quaternion.Inverse(turn);
                Vector3 c = box.transform.position;
                if (Enter(back * (origin - c), back * d, box.Min - c, box.Max - c, out float t, out Vector3 normal) && t <= maxDistance && (!hit || t < hitInfo.distance))
                {
                    hit = true;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = turn * normal, distance = t, collider = box };
                }
            }
            return hit;
        }

        static bool Enter(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float enter, out Vector3 normal)
        {
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            enter = float.NegativeInfinity;
            float exit = float.PositiveInfinity;
            int axis = -1;
            normal = Vector3.zero;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                if (os[i] < mins[i] || os[i] > maxs[i])
                    inside = false;
                if (Math.Abs(ds[i]) < 1e-9f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i])
                        return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                if (Math.Min(t1, t2) > enter)
                {
                    enter = Math.Min(t1, t2);
                    axis = i;
                }
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (inside || axis < 0 || enter > exit || enter < 0)
                return false;
            float[] n = new float[3];
            n[axis] = ds[axis] > 0 ? -1 : 1;
            normal = new Vector3(n[0], n[1], n[2]);
            return true;
        }

        // The boxes the sphere touches, at most results.Length, and their count.
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask)
        {
            int count = 0;
            foreach (BoxCollider box in Boxes(layerMask))
            {
                if (count == results.Length)
                    break;
                Vector3 min = box.Min, max = box.Max;
                var nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
                if ((nearest - position).sqrMagnitude <= radius * radius)
                    results[count++] = box;
            }
            return count;
        }
    }
}
