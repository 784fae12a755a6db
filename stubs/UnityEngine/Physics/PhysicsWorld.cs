// Stand-in for the Unity engine's physics step, run after each FixedUpdate pass: navigation agents
// walk, non-kinematic bodies move by velocity and gravity and rest on (and are kept out of) the boxes
// around them, and overlapping trigger pairs send OnTriggerEnter, OnTriggerStay and OnTriggerExit.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.AI;

namespace UnityEngine
{
    internal static class PhysicsWorld
    {
        // A box whose top is at most this far above a body's bottom is stepped onto, not a wall.
        private const float StepHeight = 0.05f;

        private static Dictionary<long, Collider[]> touching = new Dictionary<long, Collider[]>();

        static PhysicsWorld()
        {
            Engine.FixedStepDone += Step;
        }

        internal static void Ensure()
        {
        }

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            NavMeshAgent.StepAll(dt);
            Collider[] colliders = Physics.LiveColliders().ToArray();
            foreach (Object found in Engine.FindObjects(typeof(Rigidbody)).ToArray())
            {
                Rigidbody body = (Rigidbody)found;
                if (!body.destroyed && !body.isKinematic)
                    Move(body, colliders, dt);
            }
            Triggers(Physics.LiveColliders().ToArray());
        }

        #region Bodies
        private static void Move(Rigidbody body, Collider[] colliders, float dt)
        {
            Vector3 v = body.velocity;
            if (body.useGravity)
                v += Physics.gravity * dt;
            if (body.drag > 0f)
                v *= Mathf.Clamp01(1f - body.drag * dt);
            Bounds shape = Shape(body);
            // Only non-trigger BoxColliders on other objects block or carry the body here, each as
            // a fixed axis-aligned box; Unity's physics also collides with spheres, capsules and
            // meshes and lets moving bodies push one another.
            Collider[] boxes = colliders.Where(c => c is BoxCollider && !c.isTrigger && c.attachedRigidbody != body).ToArray();
            Vector3 pos = body.transform.position;

            Vector3 across = new Vector3(v.x, 0f, v.z) * dt;
            pos += across;
            shape.center += across;
            foreach (Collider box in boxes)
            {
                Bounds wall = box.bounds;
                if (!Overlap(shape, wall) || wall.max.y <= shape.min.y + StepHeight)
                    continue;
                float left = shape.max.x - wall.min.x, right = wall.max.x - shape.min.x;
                float back = shape.max.z - wall.min.z, front = wall.max.z - shape.min.z;
                float pushX = left < right ? -left : right, pushZ = back < front ? -back : front;
                Vector3 push = Math.Abs(pushX) <= Math.Abs(pushZ) ? new Vector3(pushX, 0f, 0f) : new Vector3(0f, 0f, pushZ);
                pos += push;
                shape.center += push;
                if (push.x != 0f && v.x * push.x < 0f)
                    v.x = 0f;
                if (push.z != 0f && v.z * push.z < 0f)
                    v.z = 0f;
            }

            float bottom = shape.min.y, newBottom = bottom + v.y * dt;
            // Ground is looked for only while the body falls or stays level, so a rising body
            // passes up through boxes, unlike Unity, where it would hit their underside.
            if (v.y <= 0f)
            {
                foreach (Collider box in boxes)
                {
                    Bounds ground = box.bounds;
                    float top = ground.max.y;
                    if (top > newBottom && top <= bottom + StepHeight && OverlapAcross(shape, ground))
                    {
                        newBottom = top;
                        v.y = 0f;
                    }
                }
            }
            pos.y += newBottom - bottom;
            body.transform.position = pos;
            body.velocity = v;
        }

        private static Bounds Shape(Rigidbody body)
        {
            Collider[] own = body.GetComponents<Collider>().Where(c => c.Live && !c.isTrigger).ToArray();
            if (own.Length == 0)
                return new Bounds(body.transform.position, Vector3.zero);
            Bounds shape = own[0].bounds;
            foreach (Collider c in own)
                shape.Encapsulate(c.bounds);
            return shape;
        }

        private static bool OverlapAcross(Bounds a, Bounds b)
        {
            return a.min.x < b.max.x && a.max.x > b.min.x && a.min.z < b.max.z && a.max.z > b.min.z;
        }

        private static bool Overlap(Bounds a, Bounds b)
        {
            return OverlapAcross(a, b) && a.min.y < b.max.y && a.max.y > b.min.y;
        }
        #endregion

        #region Triggers
        private static void Triggers(Collider[] colliders)
        {
            Rigidbody[] bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
            Bounds[] bounds = colliders.Select(c => c.bounds).ToArray();
            Dictionary<long, Collider[]> now = new Dictionary<long, Collider[]>();
            for (int i = 0; i < colliders.Length; i++)
                for (int j = i + 1; j < colliders.Length; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!a.isTrigger && !b.isTrigger)
                        continue;
                    if ((bodies[i] == null && bodies[j] == null) || (bodies[i] != null && bodies[i] == bodies[j]))
                        continue;
                    if (!bounds[i].Intersects(bounds[j]) || !Touch(a, b))
                        continue;
                    now[Key(a, b)] = new[] { a, b };
                }
            Dictionary<long, Collider[]> before = touching;
            touching = now;
            foreach (KeyValuePair<long, Collider[]> pair in now)
                Send(pair.Value[0], pair.Value[1], before.ContainsKey(pair.Key) ? "OnTriggerStay" : "OnTriggerEnter");
            foreach (KeyValuePair<long, Collider[]> pair in before)
                if (!now.ContainsKey(pair.Key) && pair.Value[0].Live && pair.Value[1].Live)
                    Send(pair.Value[0], pair.Value[1], "OnTriggerExit");
        }

        private static long Key(Collider a, Collider b)
        {
            int x = a.GetInstanceID(), y = b.GetInstanceID();
            return x < y ? ((long)x << 32) | (uint)y : ((long)y << 32) | (uint)x;
        }

        private static bool Touch(Collider a, Collider b)
        {
            if (b is SphereCollider && !(a is SphereCollider))
                return Touch(b, a);
            if (b is CapsuleCollider && !(a is SphereCollider) && !(a is CapsuleCollider))
                return Touch(b, a);
            SphereCollider sphere = a as SphereCollider;
            if (sphere != null)
                return b.Distance(sphere.WorldCenter) <= sphere.WorldRadius;
            CapsuleCollider capsule = a as CapsuleCollider;
            if (capsule != null)
            {
                Vector3 bottom, top;
                float radius;
                capsule.Segment(out bottom, out top, out radius);
                return Physics.SegmentPoints(bottom, top, radius).Any(p => b.Distance(p) <= radius);
            }
            // Two colliders that are neither spheres nor capsules count as touching once their
            // world bounds intersect, so rotated boxes meet sooner than with Unity's oriented
            // boxes.
            return true;
        }

        private static void Send(Collider a, Collider b, string message)
        {
            Deliver(a, b, message);
            Deliver(b, a, message);
        }

        private static void Deliver(Collider self, Collider other, string message)
        {
            if (!self.Live || !other.Live)
                return;
            GameObject owner = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            List<GameObject> targets = new List<GameObject> { owner };
            if (body != null && body.gameObject != owner)
                targets.Add(body.gameObject);
            object[] args = { other };
            foreach (GameObject target in targets)
                foreach (MonoBehaviour behaviour in target.GetComponents<MonoBehaviour>())
                    if (!behaviour.destroyed && behaviour.awoken && target.activeInHierarchy)
                        Engine.CallMessage(behaviour, message, args);
        }
        #endregion
    }
}
