// Stand-in for Unity UI's ScrollRect, GridLayoutGroup and CanvasScaler: they hold the settings the
// game makes; no layout pass is run.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : EventSystems.UIBehaviour
    {
        public class ScrollRectEvent : UnityEvent<Vector2>
        {
        }

        [SerializeField] private Vector2 m_NormalizedPosition = new Vector2(0f, 1f);
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;

        /// <summary>
        /// Private in this stub; Unity makes normalizedPosition public.
        /// </summary>
        private Vector2 normalizedPosition
        {
            get { return m_NormalizedPosition; }
            set
            {
                Vector2 next = new Vector2(Mathf.Clamp01(value.x), Mathf.Clamp01(value.y));
                if (next == m_NormalizedPosition)
                    return;
                m_NormalizedPosition = next;
                m_OnValueChanged.Invoke(next);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return m_NormalizedPosition.x; }
            set { normalizedPosition = new Vector2(value, m_NormalizedPosition.y); }
        }

        public float verticalNormalizedPosition
        {
            get { return m_NormalizedPosition.y; }
            set { normalizedPosition = new Vector2(m_NormalizedPosition.x, value); }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : EventSystems.UIBehaviour
    {
        /// <summary>
        /// No setter here; Unity's padding can be assigned.
        /// </summary>
        public RectOffset padding { get; } = new RectOffset();
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public Vector2 cellSize { get; set; } = new Vector2(100f, 100f);
        /// <summary>
        /// No setter, so it stays zero in this stub; Unity's spacing is settable.
        /// </summary>
        public Vector2 spacing { get; }
        public int constraintCount { get; set; } = 2;
    }

    [RequireComponent(typeof(Canvas))]
    public class CanvasScaler : EventSystems.UIBehaviour
    {
        public float matchWidthOrHeight { get; set; }
    }
}
