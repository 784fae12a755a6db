// Stand-in for the Unity engine's Physics queries: rays and sweeps (a sphere or capsule sweep is a ray
// against each shape grown by the radius) and sphere overlaps, over the live colliders, honouring
// layer masks and triggers. As in Unity, a ray or sweep that starts inside a collider does not hit it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Ignore value (1) has no name here; a cast 1 still fails both tests in Candidates and
    /// so leaves triggers out, as Ignore does in Unity.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal = 0, Collide = 2 }

    public struct RaycastHit
    {
        private Vector3 m_Point;
        private Vector3 m_Normal;
        private float m_Distance;
        private Collider m_Collider;

        internal RaycastHit(Collider collider, Vector3 point, Vector3 normal, float distance)
        {
            m_Collider = collider;
            m_Point = point;
            m_Normal = normal;
            m_Distance = distance;
        }

        public Vector3 point { get { return m_Point; } }
        public Vector3 normal { get { return m_Normal; } }
        public float distance { get { return m_Distance; } }

        private Rigidbody rigidbody
        {
            get { return m_Collider != null ? m_Collider.attachedRigidbody : null; }
        }

        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                if (body != null)
                    return body.transform;
                return m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        private const int IgnoreRaycastLayer = 1 << 2;
        private const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        private const int AllLayers = ~0;

        public static Vector3 gravity { get; } = new Vector3(0f, -9.81f, 0f);
        /// <summary>
        /// Fixed at true with no setter, whereas Unity's queriesHitTriggers is a settable global.
        /// </summary>
        private static bool queriesHitTriggers { get; } = true;

        #region Rays
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Nearest(Cast(new[] { origin }, 0f, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }

        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            // Hits come back sorted nearest first, while Unity's RaycastAll promises no order.
            return Cast(new[] { origin }, 0f, direction, maxDistance, layerMask, queryTriggerInteraction).ToArray();
        }
        #endregion

        #region Sweeps
        /// <summary>point1 and point2 are the centres of the capsule's end spheres.</summary>
        public static bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Nearest(Cast(SegmentPoints(point1, point2, radius), radius, direction, maxDistance, layerMask, queryTriggerInteraction), out hitInfo);
        }
        #endregion

        #region Overlaps
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Candidates(layerMask, queryTriggerInteraction).Where(c => c.Distance(position) <= radius).ToArray();
        }
        #endregion

        #region Shared
        internal static IEnumerable<Collider> LiveColliders()
        {
            foreach (Object found in Engine.FindObjects(typeof(Collider)))
            {
                Collider c = (Collider)found;
                if (c.Live)
                    yield return c;
            }
        }

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction query)
        {
            bool hitTriggers = query == QueryTriggerInteraction.Collide || (query == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            return LiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (hitTriggers || !c.isTrigger));
        }

        internal static Vector3[] SegmentPoints(Vector3 a, Vector3 b, float radius)
        {
            float length = Vector3.Distance(a, b);
            // The sweep is sampled as 2 to 9 ray origins along the segment, e.g. a 1-unit segment
            // with radius 0.5 gives ceil(2) + 1 = 3 origins; Unity sweeps the whole capsule, so a
            // thin shape between two origins' rays can be missed here.
            int count = Mathf.Clamp(Mathf.CeilToInt(length / Math.Max(radius, 0.05f)) + 1, 2, 9);
            Vector3[] points = new Vector3[count];
            for (int i = 0; i < count; i++)
                points[i] = Vector3.Lerp(a, b, i / (float)(count - 1));
            return points;
        }

        private static List<RaycastHit> Cast(Vector3[] origins, float radius, Vector3 direction, float maxDistance, int layerMask, QueryTriggerInteraction query)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (direction.sqrMagnitude < 1e-12f || maxDistance < 0f)
                return hits;
            Vector3 d = direction.normalized;
            foreach (Collider c in Candidates(layerMask, query).ToArray())
                Test(c, origins, radius, d, maxDistance, hits);
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        private static void Test(Collider c, Vector3[] origins, float radius, Vector3 direction, float maxDistance, List<RaycastHit> hits)
        {
            if (radius > 0f && origins.Any(o => c.Distance(o) < radius))
                return;
            bool found = false;
            float best = 0f;
            Vector3 bestPoint = Vector3.zero, bestNormal = Vector3.zero;
            foreach (Vector3 o in origins)
            {
                float t;
                Vector3 n;
                if (!c.RayTest(o, direction, radius, out t, out n) || t > maxDistance || (found && t >= best))
                    continue;
                found = true;
                best = t;
                bestNormal = n;
                bestPoint = o + direction * t - n * radius;
            }
            if (found)
                hits.Add(new RaycastHit(c, bestPoint, bestNormal, best));
        }

        private static bool Nearest(List<RaycastHit> hits, out RaycastHit hitInfo)
        {
            hitInfo = hits.Count > 0 ? hits[0] : new RaycastHit();
            return hits.Count > 0;
        }
        #endregion
    }
}
