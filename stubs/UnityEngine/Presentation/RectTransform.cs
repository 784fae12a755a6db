// Stand-in for the Unity engine's RectTransform, RectTransformUtility and RectOffset: the UI layout
// rectangle kept from anchors, pivot, size and position (nothing is drawn).
namespace UnityEngine
{
    public class RectTransform : Transform
    {
        /// <summary>
        /// Anchors and pivot stay fixed at the centre with no setter, unlike Unity, so rect.size
        /// always equals sizeDelta.
        /// </summary>
        private Vector2 anchorMin { get; } = new Vector2(0.5f, 0.5f);
        private Vector2 anchorMax { get; } = new Vector2(0.5f, 0.5f);
        internal Vector2 pivot { get; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);

        private Rect ParentRect
        {
            get
            {
                RectTransform parentRect = parent as RectTransform;
                if (parentRect != null)
                    return parentRect.rect;
                return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect p = ParentRect;
                Vector2 anchor = new Vector2(Mathf.Lerp(anchorMin.x, anchorMax.x, pivot.x), Mathf.Lerp(anchorMin.y, anchorMax.y, pivot.y));
                return p.min + Vector2.Scale(p.size, anchor);
            }
        }

        public Vector2 anchoredPosition
        {
            get { return (Vector2)localPosition - AnchorReference; }
            set
            {
                Vector2 at = value + AnchorReference;
                localPosition = new Vector3(at.x, at.y, localPosition.z);
            }
        }

        public Rect rect
        {
            get
            {
                Vector2 size = sizeDelta + Vector2.Scale(ParentRect.size, anchorMax - anchorMin);
                return new Rect(-Vector2.Scale(pivot, size), size);
            }
        }

        public Vector2 offsetMin
        {
            get { return anchoredPosition - Vector2.Scale(sizeDelta, pivot); }
            set
            {
                Vector2 offset = value - offsetMin;
                sizeDelta -= offset;
                anchoredPosition += Vector2.Scale(offset, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get { return anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot); }
            set
            {
                Vector2 offset = value - offsetMax;
                sizeDelta += offset;
                anchoredPosition += Vector2.Scale(offset, pivot);
            }
        }

        /// <summary>
        /// Empty here; Unity recalculates the rectangle, which this stub works out on every read
        /// instead.
        /// </summary>
        public void ForceUpdateRectTransforms()
        {
        }
    }

    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            return cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
        }
    }

    [System.Serializable]
    public class RectOffset
    {
        public int left;

        public RectOffset()
        {
        }
    }
}
