// Stand-in for the Unity engine's navigation (UnityEngine.AI): every point is on the mesh, paths are
// straight lines, and an agent walks straight to its destination at its speed each fixed step.
using System;
using System.Linq;

namespace UnityEngine.AI
{
    public enum NavMeshPathStatus { PathComplete = 0, PathInvalid = 2 }

    public struct NavMeshHit
    {
        public Vector3 position { get; set; }
    }

    public struct OffMeshLinkData
    {
        public Vector3 endPos { get; }
    }

    public sealed class NavMeshPath
    {
        public NavMeshPathStatus status { get; internal set; } = NavMeshPathStatus.PathInvalid;

        /// <summary>
        /// Only the status is set, and from and to are ignored, so the path has no corners, unlike
        /// a path Unity computes across the mesh.
        /// </summary>
        internal void Set(Vector3 from, Vector3 to)
        {
            status = NavMeshPathStatus.PathComplete;
        }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>
        /// Every point counts as on the mesh: the hit is the source position itself and the answer
        /// is true whatever maxDistance and areaMask are, while Unity returns the nearest mesh
        /// point within maxDistance or false if there is none.
        /// </summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        [SerializeField] private float m_Speed = 3.5f;
        [SerializeField] private float m_StoppingDistance;
        [SerializeField] private bool m_UpdatePosition = true;
        [SerializeField] private bool m_UpdateRotation = true;
        private bool placed;
        private bool stopped;
        private bool pathSet;
        private Vector3 target;
        private Vector3 currentVelocity;

        public NavMeshAgent()
        {
            PhysicsWorld.Ensure();
        }

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public float stoppingDistance
        {
            get { return m_StoppingDistance; }
            set { m_StoppingDistance = value; }
        }

        public bool updateRotation
        {
            get { return m_UpdateRotation; }
            set { m_UpdateRotation = value; }
        }

        public bool isOnNavMesh
        {
            get { return Sync(); }
        }

        public bool isOnOffMeshLink
        {
            get { return false; }
        }

        public OffMeshLinkData currentOffMeshLinkData
        {
            get { return new OffMeshLinkData(); }
        }

        public bool isStopped
        {
            get { Sync(); return stopped; }
            set
            {
                if (Sync())
                    stopped = value;
            }
        }

        public Vector3 destination
        {
            get { return Sync() && pathSet ? target : transform.position; }
            set { SetDestination(value); }
        }

        public Vector3 velocity
        {
            get { return Sync() ? currentVelocity : Vector3.zero; }
        }

        private bool SetDestination(Vector3 target)
        {
            if (!Sync())
            {
                Debug.LogError("\"SetDestination\" can only be called on an active agent that has been placed on a NavMesh.");
                return false;
            }
            this.target = target;
            pathSet = true;
            return true;
        }

        public void ResetPath()
        {
            if (!Sync())
                return;
            pathSet = false;
            currentVelocity = Vector3.zero;
        }

        public bool Warp(Vector3 newPosition)
        {
            if (!Sync())
                return false;
            transform.position = newPosition;
            pathSet = false;
            currentVelocity = Vector3.zero;
            return true;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            if (!Sync())
                return false;
            path.Set(transform.position, targetPosition);
            return true;
        }

        // An agent that is disabled or on an inactive object leaves the mesh; on coming back it starts
        // afresh (no path, not stopped), as Unity places a re-enabled agent anew.
        private bool Sync()
        {
            bool on = enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy;
            if (!on)
            {
                placed = false;
                currentVelocity = Vector3.zero;
            }
            else if (!placed)
            {
                placed = true;
                stopped = false;
                pathSet = false;
                currentVelocity = Vector3.zero;
            }
            return on;
        }

        /// <summary>
        /// The agent moves in a straight line at full speed from its first step, with none of the
        /// acceleration or turning speed of Unity's agent, and it faces its horizontal move at
        /// once.
        /// </summary>
        private void Walk(float dt)
        {
            currentVelocity = Vector3.zero;
            if (!Sync() || !pathSet || stopped || dt <= 0f)
                return;
            Vector3 to = target - transform.position;
            float distance = to.magnitude;
            if (distance <= 1e-4f)
            {
                pathSet = false;
                return;
            }
            if (distance <= m_StoppingDistance)
                return;
            float step = Math.Min(m_Speed * dt, distance);
            Vector3 move = to / distance * step;
            currentVelocity = move / dt;
            if (m_UpdatePosition)
                transform.position += move;
            Vector3 flat = new Vector3(move.x, 0f, move.z);
            if (m_UpdateRotation && flat.sqrMagnitude > 1e-10f)
                transform.rotation = Quaternion.LookRotation(flat);
        }

        internal static void StepAll(float dt)
        {
            foreach (NavMeshAgent agent in Engine.FindObjects(typeof(NavMeshAgent), true).Cast<NavMeshAgent>().ToArray())
                agent.Walk(dt);
        }
    }
}
