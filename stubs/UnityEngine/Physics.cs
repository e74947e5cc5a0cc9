// Stand-in for Unity's physics: colliders as axis-aligned bounds, overlap and ray queries, and
// bodies that fall by gravity and their velocity and land on the collider under them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class PhysicMaterial : Object
    {
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger;
        public PhysicMaterial material;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        internal bool Counts
        {
            get { return enabled && !_destroyed && gameObject.activeInHierarchy; }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        /// <summary>
        /// World bounds here ignore the transform's rotation, for both the size and the center
        /// offset, whereas Unity's collider bounds enclose the rotated shape.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var worldSize = Vector3.Scale(new Vector3(Mathf.Abs(scale.x), Mathf.Abs(scale.y), Mathf.Abs(scale.z)), size);
                return new Bounds(transform.position + Vector3.Scale(scale, center), worldSize);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                var scale = transform.lossyScale;
                var diameter = 2 * radius * Math.Max(Math.Abs(scale.x), Math.Max(Math.Abs(scale.y), Math.Abs(scale.z)));
                return new Bounds(transform.position + Vector3.Scale(scale, center), Vector3.one * diameter);
            }
        }
    }

    public struct RaycastHit
    {
        public Collider collider;

        public Transform transform { get { return collider.transform; } }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationZ = 64,
        FreezeRotation = 112
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool isKinematic;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        internal Vector3 _force;

        public void AddForce(Vector3 force)
        {
            _force += force;
        }
    }

    public static class Physics
    {
        private static readonly List<Collider> _colliders = new List<Collider>();
        private static readonly List<Rigidbody> _bodies = new List<Rigidbody>();
        private static readonly HashSet<int> _ignored = new HashSet<int>();

        public static Collider[] OverlapCapsule(Vector3 point0, Vector3 point1, float radius)
        {
            return Query(b => SegmentDistance(b, point0, point1) <= radius);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            var box = new Bounds(center, halfExtents * 2);
            return Query(b => Overlap(b.min.x, b.max.x, box.min.x, box.max.x, true)
                              && Overlap(b.min.y, b.max.y, box.min.y, box.max.y, true)
                              && Overlap(b.min.z, b.max.z, box.min.z, box.max.z, true));
        }

        /// <summary>
        /// A collider whose bounds contain the origin counts as hit here, since near starts at 0,
        /// while Unity's raycasts don't report a collider the ray starts inside; a hit here also
        /// carries only the collider, with no point, normal or distance.
        /// </summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction)
        {
            var hits = new List<RaycastHit>();
            foreach (var collider in _colliders.Where(c => c.Counts))
            {
                var b = collider.bounds;
                float near = 0, far = float.MaxValue;
                for (int axis = 0; axis < 3 && near <= far; axis++)
                {
                    float o = Axis(origin, axis), d = Axis(direction, axis);
                    float lo = Axis(b.min, axis), hi = Axis(b.max, axis);
                    if (Math.Abs(d) < 1e-9f)
                    {
                        if (o < lo || o > hi) near = float.MaxValue;
                        continue;
                    }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    near = Math.Max(near, Math.Min(t1, t2));
                    far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far)
                {
                    hits.Add(new RaycastHit { collider = collider });
                }
            }
            return hits.ToArray();
        }

        /// <summary>
        /// In this stub an ignored pair only stops a body from landing on colliders of the other
        /// layer in Step; in Unity it turns off all collision between the two layers.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2)
        {
            _ignored.Add(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
        }

        internal static void Register(Component component, bool add)
        {
            if (component is Collider)
            {
                if (add) _colliders.Add((Collider)component); else _colliders.Remove((Collider)component);
            }
            if (component is Rigidbody)
            {
                if (add) _bodies.Add((Rigidbody)component); else _bodies.Remove((Rigidbody)component);
            }
        }

        /// <summary>
        /// Moves every non-kinematic body by gravity and its velocity along the axes that are not
        /// frozen, and stops a falling body on the top of the first collider under it.
        /// </summary>
        internal static void Step(float dt)
        {
            foreach (var body in _bodies.Where(b => !b.isKinematic && b.gameObject.activeInHierarchy).ToList())
            {
                var velocity = body.velocity + body._force / body.mass * dt;
                body._force = Vector3.zero;
                if (body.useGravity)
                {
                    // Gravity is a fixed 9.81 downward here, where Unity takes it from the
                    // settable Physics.gravity.
                    velocity.y -= 9.81f * dt;
                }
                if ((body.constraints & RigidbodyConstraints.FreezePositionX) != 0) velocity.x = 0;
                if ((body.constraints & RigidbodyConstraints.FreezePositionY) != 0) velocity.y = 0;
                if ((body.constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
                var delta = velocity * dt;
                var own = body.GetComponent<Collider>();
                if (delta.y < 0 && own != null && own.Counts)
                {
                    var b = own.bounds;
                    float bottom = b.min.y + delta.y;
                    bool landed = false;
                    foreach (var other in _colliders.Where(c => c != own && c.Counts && !c.isTrigger))
                    {
                        var o = other.bounds;
                        int layers = Math.Min(body.gameObject.layer, other.gameObject.layer) * 32 + Math.Max(body.gameObject.layer, other.gameObject.layer);
                        if (Overlap(b.min.x, b.max.x, o.min.x, o.max.x, false) && Overlap(b.min.z, b.max.z, o.min.z, o.max.z, false)
                            && o.max.y <= b.min.y + 1e-4f && o.max.y > bottom && !_ignored.Contains(layers))
                        {
                            bottom = o.max.y;
                            landed = true;
                        }
                    }
                    if (landed)
                    {
                        delta.y = bottom - b.min.y;
                        velocity.y = 0;
                    }
                }
                body.velocity = velocity;
                body.transform.position += delta;
            }
        }

        private static Collider[] Query(Func<Bounds, bool> meets)
        {
            return _colliders.Where(c => c.Counts && meets(c.bounds)).ToArray();
        }

        private static bool Overlap(float min1, float max1, float min2, float max2, bool touching)
        {
            return touching ? min1 <= max2 && min2 <= max1 : min1 < max2 && min2 < max1;
        }

        private static float Axis(Vector3 v, int axis)
        {
            return axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        }

        private static float PointDistance(Bounds b, Vector3 p)
        {
            var min = b.min;
            var max = b.max;
            var closest = new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
            return (p - closest).magnitude;
        }

        private static float SegmentDistance(Bounds b, Vector3 p0, Vector3 p1)
        {
            // The distance along the segment to a box is convex, so a ternary search finds its least.
            float lo = 0, hi = 1;
            for (int i = 0; i < 30 && (p1 - p0).sqrMagnitude > 0; i++)
            {
                float m1 = lo + (hi - lo) / 3, m2 = hi - (hi - lo) / 3;
                if (PointDistance(b, p0 + (p1 - p0) * m1) < PointDistance(b, p0 + (p1 - p0) * m2)) hi = m2; else lo = m1;
            }
            return PointDistance(b, p0 + (p1 - p0) * lo);
        }
    }
}
