// Stand-in for the Unity engine's Ray: real maths, as the game's rules depend on it.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        internal Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        internal Vector3 origin { get { return m_Origin; } }
        internal Vector3 direction { get { return m_Direction; } }

        public override string ToString() { return "Origin: " + m_Origin + ", Dir: " + m_Direction; }
    }
}
