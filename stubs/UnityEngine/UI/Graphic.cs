// Stand-in for Unity UI's UIBehaviour, Graphic, MaskableGraphic, BaseMeshEffect, VertexHelper and
// UIVertex: graphics hold their looks and rebuild their mesh (OnPopulateMesh, then the mesh effects
// on the object) at the end of a frame in which they changed; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector2 uv0;

        internal static UIVertex simpleVert
        {
            get { return new UIVertex { normal = Vector3.back, tangent = new Vector4(1f, 0f, 0f, -1f), color = new Color32(255, 255, 255, 255) }; }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }
}

namespace UnityEngine.UI
{
    public interface IMeshModifier
    {
        void ModifyMesh(VertexHelper verts);
    }

    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        internal void AddVert(Vector3 position, Color32 color, Vector2 uv0)
        {
            UIVertex v = UIVertex.simpleVert;
            v.position = position;
            v.color = color;
            v.uv0 = uv0;
            vertices.Add(v);
        }

        internal void AddTriangle(int idx0, int idx1, int idx2)
        {
            indices.Add(idx0);
            indices.Add(idx1);
            indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = vertices.Count;
            for (int i = 0; i < 4; i++)
                vertices.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }

        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            int start = vertices.Count;
            vertices.AddRange(verts);
            for (int i = 0; i < verts.Count; i++)
                indices.Add(start + i);
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices)
                stream.Add(vertices[i]);
        }
    }

    [RequireComponent(typeof(RectTransform))]
    [RequireComponent(typeof(CanvasRenderer))]
    public abstract class Graphic : EventSystems.UIBehaviour
    {
        private static readonly VertexHelper sharedHelper = new VertexHelper();
        private bool verticesDirty = true;
        private List<UIVertex> mesh = new List<UIVertex>();

        [SerializeField] protected Color m_Color = Color.white;
        [SerializeField] protected Material m_Material;

        public virtual Color color
        {
            get { return m_Color; }
            set
            {
                if (m_Color == value)
                    return;
                m_Color = value;
                SetVerticesDirty();
            }
        }

        public virtual Material material
        {
            // Gives null when no material is set, while Unity's Graphic falls back to its default
            // material.
            get { return m_Material; }
            set { m_Material = value; }
        }

        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }

        private CanvasRenderer canvasRenderer
        {
            get { return GetComponent<CanvasRenderer>() ?? gameObject.AddComponent<CanvasRenderer>(); }
        }

        internal Canvas canvas
        {
            get { return GetComponentInParent<Canvas>(); }
        }

        public virtual void SetVerticesDirty()
        {
            verticesDirty = true;
        }

        public Vector2 PixelAdjustPoint(Vector2 point)
        {
            Canvas c = canvas;
            if (c == null || !c.pixelPerfect)
                return point;
            return new Vector2(Mathf.Round(point.x), Mathf.Round(point.y));
        }

        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale)
        {
            // Sets the alpha at once, ignoring duration and ignoreTimeScale; Unity fades it over
            // the given duration.
            canvasRenderer.SetAlpha(alpha);
        }

        /// <summary>Builds the mesh as the canvas would before drawing: OnPopulateMesh, then every mesh effect.</summary>
        public virtual void Rebuild()
        {
            verticesDirty = false;
            VertexHelper helper = sharedHelper;
            helper.Clear();
            OnPopulateMesh(helper);
            foreach (IMeshModifier modifier in GetComponents<IMeshModifier>())
            {
                Behaviour behaviour = modifier as Behaviour;
                if (behaviour == null || behaviour.enabled)
                    modifier.ModifyMesh(helper);
            }
            helper.GetUIVertexStream(mesh);
            helper.Clear();
        }

        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            Rect r = rectTransform == null ? new Rect(0f, 0f, 0f, 0f) : rectTransform.rect;
            Color32 c = color;
            vh.Clear();
            vh.AddVert(new Vector3(r.xMin, r.yMin), c, new Vector2(0f, 0f));
            vh.AddVert(new Vector3(r.xMin, r.yMax), c, new Vector2(0f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMax), c, new Vector2(1f, 1f));
            vh.AddVert(new Vector3(r.xMax, r.yMin), c, new Vector2(1f, 0f));
            vh.AddTriangle(0, 1, 2);
            vh.AddTriangle(2, 3, 0);
        }

        private void LateUpdate()
        {
            if (verticesDirty)
                Rebuild();
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }

    public abstract class BaseMeshEffect : EventSystems.UIBehaviour, IMeshModifier
    {
        private Graphic graphic
        {
            get { return GetComponent<Graphic>(); }
        }

        public abstract void ModifyMesh(VertexHelper vh);

        protected virtual void OnEnable()
        {
            if (graphic != null)
                graphic.SetVerticesDirty();
        }

        protected virtual void OnDisable()
        {
            if (graphic != null)
                graphic.SetVerticesDirty();
        }
    }
}
