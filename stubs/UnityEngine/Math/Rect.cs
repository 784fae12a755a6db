// Stand-in for the Unity engine's Rect: real maths, as the game's rules depend on it.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Width and height have getters only and there is no == operator here, whereas Unity's Rect
    /// lets its position and size be set and compares rects with ==.
    /// </summary>
    [Serializable]
    public struct Rect : IEquatable<Rect>
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size)
            : this(position.x, position.y, size.x, size.y)
        {
        }

        private float x { get { return m_XMin; } }
        private float y { get { return m_YMin; } }
        public float width { get { return m_Width; } }
        public float height { get { return m_Height; } }

        public Vector2 size
        {
            get { return new Vector2(m_Width, m_Height); }
        }

        internal float xMin
        {
            get { return m_XMin; }
        }

        internal float yMin
        {
            get { return m_YMin; }
        }

        internal float xMax
        {
            get { return m_Width + m_XMin; }
        }

        internal float yMax
        {
            get { return m_Height + m_YMin; }
        }

        internal Vector2 min
        {
            get { return new Vector2(xMin, yMin); }
        }

        public bool Equals(Rect other)
        {
            return m_XMin.Equals(other.m_XMin) && m_YMin.Equals(other.m_YMin) && m_Width.Equals(other.m_Width) && m_Height.Equals(other.m_Height);
        }

        public override bool Equals(object other) { return other is Rect && Equals((Rect)other); }
        public override int GetHashCode() { return m_XMin.GetHashCode() ^ (m_Width.GetHashCode() << 2) ^ (m_YMin.GetHashCode() >> 2) ^ (m_Height.GetHashCode() >> 1); }

        public override string ToString()
        {
            CultureInfo c = CultureInfo.InvariantCulture;
            return "(x:" + x.ToString("F2", c) + ", y:" + y.ToString("F2", c) + ", width:" + width.ToString("F2", c) + ", height:" + height.ToString("F2", c) + ")";
        }
    }
}
