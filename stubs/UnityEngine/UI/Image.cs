// Stand-in for Unity UI's Image and RawImage: they hold the sprite or texture, colour and fill the
// game sets.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set
            {
                if (m_Sprite == value)
                    return;
                m_Sprite = value;
                SetVerticesDirty();
            }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set
            {
                float clamped = Mathf.Clamp01(value);
                if (m_FillAmount == clamped)
                    return;
                m_FillAmount = clamped;
                SetVerticesDirty();
            }
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField] private Texture m_Texture;

        public Texture texture
        {
            get { return m_Texture; }
            // Dirties vertices even for an unchanged texture; Unity returns early then, and also
            // dirties the material.
            set { m_Texture = value; SetVerticesDirty(); }
        }

        public Rect uvRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
    }
}
