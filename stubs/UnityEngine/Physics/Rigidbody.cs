// Stand-in for the Unity engine's Rigidbody: velocity, gravity and forces that the fixed step
// (PhysicsWorld.cs) applies; a body rests on the boxes under it.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag;

        public Rigidbody()
        {
            PhysicsWorld.Ensure();
        }

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }

        public bool isKinematic
        {
            get { return m_IsKinematic; }
            set { m_IsKinematic = value; }
        }

        public bool useGravity
        {
            get { return m_UseGravity; }
            set { m_UseGravity = value; }
        }

        public float drag
        {
            get { return m_Drag; }
            set { m_Drag = Math.Max(value, 0f); }
        }

        public Vector3 position
        {
            get { return transform.position; }
        }

        public void MovePosition(Vector3 position)
        {
            // The transform moves at once here; Unity carries out the move at the next physics
            // step.
            transform.position = position;
        }

        public void MoveRotation(Quaternion rot)
        {
            transform.rotation = rot;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic)
                return;
            switch (mode)
            {
                case ForceMode.Force:
                    // Velocity changes at once here, while Unity applies added forces only at the
                    // next physics step.
                    velocity += force / m_Mass * Time.fixedDeltaTime;
                    break;
                case ForceMode.Acceleration:
                    velocity += force * Time.fixedDeltaTime;
                    break;
                case ForceMode.Impulse:
                    velocity += force / m_Mass;
                    break;
                case ForceMode.VelocityChange:
                    velocity += force;
                    break;
            }
        }
    }
}
