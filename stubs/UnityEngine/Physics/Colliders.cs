// Stand-in for the Unity engine's colliders: sphere, vertical capsule and axis-aligned box shapes
// that the physics queries and the trigger pass (PhysicsWorld.cs) test against.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public Collider()
        {
            PhysicsWorld.Ensure();
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        internal Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.gameObject.GetComponent<Rigidbody>();
                    if (body != null)
                        return body;
                }
                return null;
            }
        }

        /// <summary>
        /// Neither this nor any override checks the enabled flag or the object's active state,
        /// whereas Unity reports an empty box as the bounds of a collider that is disabled or whose
        /// object is inactive.
        /// </summary>
        public virtual Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }

        internal bool Live
        {
            get { return m_Enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; }
        }

        /// <summary>Ray against the shape grown by <paramref name="inflate"/>; no hit when the ray starts inside.</summary>
        internal virtual bool RayTest(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            return BoxRay(bounds, origin, direction, inflate, out distance, out normal);
        }

        /// <summary>Distance from a point to the shape, 0 inside.</summary>
        internal virtual float Distance(Vector3 point)
        {
            return Mathf.Sqrt(bounds.SqrDistance(point));
        }

        internal static bool BoxRay(Bounds box, Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            normal = Vector3.zero;
            distance = 0f;
            box.Expand(2f * inflate);
            if (box.Contains(origin) || !box.IntersectRay(new Ray(origin, direction), out distance))
                return false;
            Vector3 local = origin + direction * distance - box.center, extents = box.extents;
            int axis = 0;
            float best = -1f;
            for (int i = 0; i < 3; i++)
            {
                float ratio = extents[i] > 1e-6f ? Math.Abs(local[i]) / extents[i] : float.MaxValue;
                if (ratio > best)
                {
                    best = ratio;
                    axis = i;
                }
            }
            normal[axis] = local[axis] >= 0f ? 1f : -1f;
            return true;
        }

        internal static bool SphereRay(Vector3 center, float radius, Vector3 origin, Vector3 direction, out float distance)
        {
            distance = 0f;
            Vector3 m = origin - center;
            float b = Vector3.Dot(m, direction), c = Vector3.Dot(m, m) - radius * radius;
            if (c <= 0f || b > 0f)
                return false;
            float disc = b * b - c;
            if (disc < 0f)
                return false;
            distance = -b - Mathf.Sqrt(disc);
            return true;
        }

        internal static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 point)
        {
            Vector3 ab = b - a;
            float length = Vector3.Dot(ab, ab);
            if (length < 1e-12f)
                return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(point - a, ab) / length);
        }

        internal static float MaxAbs(float a, float b)
        {
            return Math.Max(Math.Abs(a), Math.Abs(b));
        }
    }

    public class SphereCollider : Collider
    {
        /// <summary>
        /// The centre offset is serialized and feeds WorldCenter but has no property, unlike
        /// Unity's SphereCollider, which exposes center to get and set.
        /// </summary>
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal Vector3 WorldCenter
        {
            get { return transform.TransformPoint(m_Center); }
        }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * MaxAbs(MaxAbs(s.x, s.y), s.z);
            }
        }

        public override Bounds bounds
        {
            get { return new Bounds(WorldCenter, Vector3.one * (2f * WorldRadius)); }
        }

        internal override bool RayTest(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            Vector3 c = WorldCenter;
            bool hit = SphereRay(c, WorldRadius + inflate, origin, direction, out distance);
            normal = hit ? (origin + direction * distance - c).normalized : Vector3.zero;
            return hit;
        }

        internal override float Distance(Vector3 point)
        {
            return Math.Max(0f, Vector3.Distance(point, WorldCenter) - WorldRadius);
        }
    }

    /// <summary>A capsule standing along the world's up axis.</summary>
    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        public float height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        internal float WorldRadius
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return m_Radius * MaxAbs(s.x, s.z);
            }
        }

        internal void Segment(out Vector3 bottom, out Vector3 top, out float worldRadius)
        {
            worldRadius = WorldRadius;
            Vector3 c = transform.TransformPoint(m_Center);
            float half = Math.Max(m_Height * Math.Abs(transform.lossyScale.y) * 0.5f - worldRadius, 0f);
            // The ends always sit straight below and above the centre in world space, so rotating
            // the object never tilts the capsule; Unity's CapsuleCollider turns with its transform
            // along its chosen direction axis.
            bottom = c + Vector3.down * half;
            top = c + Vector3.up * half;
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 a, b;
                float r;
                Segment(out a, out b, out r);
                Bounds result = new Bounds((a + b) * 0.5f, new Vector3(2f * r, b.y - a.y + 2f * r, 2f * r));
                return result;
            }
        }

        internal override bool RayTest(Vector3 origin, Vector3 direction, float inflate, out float distance, out Vector3 normal)
        {
            Vector3 a, b;
            float r;
            Segment(out a, out b, out r);
            r += inflate;
            distance = 0f;
            normal = Vector3.zero;
            if (Vector3.Distance(origin, ClosestOnSegment(a, b, origin)) < r)
                return false;
            bool hit = false;
            float ox = origin.x - a.x, oz = origin.z - a.z, dx = direction.x, dz = direction.z;
            float qa = dx * dx + dz * dz, qb = ox * dx + oz * dz, qc = ox * ox + oz * oz - r * r;
            if (qa > 1e-12f && qb * qb - qa * qc >= 0f)
            {
                float t = (-qb - Mathf.Sqrt(qb * qb - qa * qc)) / qa;
                float y = origin.y + direction.y * t;
                if (t >= 0f && y >= a.y && y <= b.y)
                {
                    hit = true;
                    distance = t;
                    normal = new Vector3(ox + dx * t, 0f, oz + dz * t).normalized;
                }
            }
            foreach (Vector3 end in new[] { a, b })
            {
                float t;
                if (SphereRay(end, r, origin, direction, out t) && (!hit || t < distance))
                {
                    hit = true;
                    distance = t;
                    normal = (origin + direction * t - end).normalized;
                }
            }
            return hit;
        }

        internal override float Distance(Vector3 point)
        {
            Vector3 a, b;
            float r;
            Segment(out a, out b, out r);
            return Math.Max(0f, Vector3.Distance(point, ClosestOnSegment(a, b, point)) - r);
        }
    }

    /// <summary>A box kept axis-aligned in the world: a rotated box answers as the box around it.</summary>
    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                Vector3 e = new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), Math.Abs(m_Size.z * s.z)) * 0.5f;
                Quaternion q = transform.rotation;
                Vector3 extents = Abs(q * Vector3.right) * e.x + Abs(q * Vector3.up) * e.y + Abs(q * Vector3.forward) * e.z;
                return new Bounds(transform.TransformPoint(m_Center), extents * 2f);
            }
        }

        private static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }
    }
}
