// Stand-in for the Unity engine's renderers (Renderer, MeshRenderer, SkinnedMeshRenderer,
// TrailRenderer): they hold their materials and settings; nothing is drawn.
using System.Linq;

namespace UnityEngine
{
    public enum SkinQuality { Auto = 0, Bone1 = 1 }

    public class Renderer : Component
    {
        [SerializeField] private Material[] m_Materials = new Material[0];
        private Material[] owned;

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get { return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material sharedMaterial
        {
            get { return m_Materials.Length == 0 ? null : m_Materials[0]; }
            set
            {
                if (m_Materials.Length == 0)
                    m_Materials = new Material[1];
                m_Materials[0] = value;
            }
        }

        /// <summary>This renderer's own copies of its materials, made on first use, as in Unity.</summary>
        private Material[] materials
        {
            get
            {
                if (owned == null || owned.Length != m_Materials.Length || !owned.SequenceEqual(m_Materials))
                {
                    owned = m_Materials.Select(m => m == null ? new Material() : new Material(m) { name = m.name + " (Instance)" }).ToArray();
                    m_Materials = (Material[])owned.Clone();
                }
                return (Material[])owned.Clone();
            }
        }

        public Material material
        {
            get
            {
                if (m_Materials.Length == 0)
                    m_Materials = new[] { new Material { name = "Default-Material" } };
                return materials[0];
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public SkinQuality quality { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// Stays 0 here because no trail points are ever recorded; Unity's trail adds positions as
        /// the object moves.
        /// </summary>
        public int positionCount { get; private set; }

        public void Clear()
        {
            positionCount = 0;
        }
    }
}
