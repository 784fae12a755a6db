// Stand-in for Unity UI's Text and the engine's TextGenerator: a text label whose mesh is laid out
// with fixed-width glyph quads (half the font size wide), one line per '\n', rich-text tags removed.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    /// <summary>
    /// Only UpperLeft exists here, so anchor / 3 and anchor % 3 below come to 0; Unity's TextAnchor
    /// has nine alignments.
    /// </summary>
    public enum TextAnchor { UpperLeft }

    public struct TextGenerationSettings
    {
        public Color color;
        public int fontSize;
        public float lineSpacing;
        public bool richText;
        public float scaleFactor;
        public TextAnchor textAnchor;
        public Vector2 generationExtents;
        public Vector2 pivot;
    }

    public sealed class TextGenerator
    {
        private static readonly Regex RichTag = new Regex(@"</?(b|i|color|size|material|quad)(=[^<>]*)?>");
        private const float GlyphWidth = 0.5f;
        private readonly List<UIVertex> vertices = new List<UIVertex>();

        public IList<UIVertex> verts { get { return vertices; } }

        public bool PopulateWithErrors(string str, TextGenerationSettings settings, GameObject context)
        {
            // Ignores context and returns true; Unity reports generation errors against context.
            return Populate(str, settings);
        }

        private bool Populate(string str, TextGenerationSettings settings)
        {
            vertices.Clear();
            string[] lines = Visible(str, settings).Split('\n');
            float scale = settings.scaleFactor <= 0f ? 1f : settings.scaleFactor;
            float glyph = settings.fontSize * GlyphWidth * scale;
            float lineHeight = settings.fontSize * (settings.lineSpacing <= 0f ? 1f : settings.lineSpacing) * scale;
            Vector2 size = settings.generationExtents * scale;
            float left = -settings.pivot.x * size.x;
            float top = (1f - settings.pivot.y) * size.y;
            int anchor = (int)settings.textAnchor;
            float blockHeight = lines.Length * lineHeight;
            float y = top - (anchor / 3) * (size.y - blockHeight) * 0.5f;
            Color32 color = settings.color;
            foreach (string line in lines)
            {
                float x = left + (anchor % 3) * (size.x - line.Length * glyph) * 0.5f;
                foreach (char c in line)
                {
                    float width = char.IsWhiteSpace(c) ? 0f : glyph;
                    AddQuad(x, y, width, lineHeight, color, c);
                    x += glyph;
                }
                y -= lineHeight;
            }
            AddQuad(left, y, 0f, 0f, color, '\n');
            return true;
        }

        private static string Visible(string str, TextGenerationSettings settings)
        {
            string text = str ?? "";
            return settings.richText ? RichTag.Replace(text, "") : text;
        }

        private void AddQuad(float x, float y, float width, float height, Color32 color, char c)
        {
            float u = (c % 16) / 16f, v = ((c / 16) % 16) / 16f, step = 1f / 16f;
            Vector3[] corners = { new Vector3(x, y), new Vector3(x + width, y), new Vector3(x + width, y - height), new Vector3(x, y - height) };
            Vector2[] uvs = { new Vector2(u, v + step), new Vector2(u + step, v + step), new Vector2(u + step, v), new Vector2(u, v) };
            for (int i = 0; i < 4; i++)
            {
                UIVertex vertex = UIVertex.simpleVert;
                vertex.position = corners[i];
                vertex.uv0 = uvs[i];
                vertex.color = color;
                vertices.Add(vertex);
            }
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private static readonly Font DefaultFont = new Font { name = "Arial" };
        private TextGenerator generator;

        [SerializeField] protected string m_Text = "";
        [SerializeField] private Font m_Font = DefaultFont;
        protected bool m_DisableFontTextureRebuiltCallback;

        public virtual string text
        {
            get { return m_Text; }
            set
            {
                string next = value ?? "";
                if (m_Text == next)
                    return;
                m_Text = next;
                // Only the vertices are dirtied; Unity also marks the layout dirty when the text
                // changes.
                SetVerticesDirty();
            }
        }

        /// <summary>
        /// No setter here; Unity's Text lets the font be assigned.
        /// </summary>
        public Font font
        {
            get { return m_Font; }
        }

        /// <summary>
        /// These four are private and fixed at Unity's defaults in this stub; Unity's Text exposes
        /// fontSize, alignment, supportRichText and lineSpacing as settable public properties.
        /// </summary>
        private int fontSize { get; } = 14;
        private TextAnchor alignment { get; }
        private bool supportRichText { get; } = true;
        private float lineSpacing { get; } = 1f;

        public TextGenerator cachedTextGenerator
        {
            get { return generator ?? (generator = new TextGenerator()); }
        }

        public float pixelsPerUnit
        {
            get
            {
                Canvas c = canvas;
                return c == null || c.scaleFactor <= 0f ? 1f : c.scaleFactor;
            }
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                color = color,
                fontSize = fontSize,
                lineSpacing = lineSpacing,
                richText = supportRichText,
                scaleFactor = pixelsPerUnit,
                textAnchor = alignment,
                generationExtents = extents,
                pivot = rectTransform == null ? new Vector2(0.5f, 0.5f) : rectTransform.pivot,
            };
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            if (font == null)
                return;
            Vector2 extents = rectTransform == null ? Vector2.zero : rectTransform.rect.size;
            cachedTextGenerator.PopulateWithErrors(text, GetGenerationSettings(extents), gameObject);
            IList<UIVertex> verts = cachedTextGenerator.verts;
            float unitsPerPixel = 1f / pixelsPerUnit;
            UIVertex[] quad = new UIVertex[4];
            for (int i = 0; i < verts.Count - 4; i += 4)
            {
                if (verts[i].position == verts[i + 1].position)
                    continue;
                for (int j = 0; j < 4; j++)
                {
                    quad[j] = verts[i + j];
                    quad[j].position *= unitsPerPixel;
                }
                toFill.AddUIVertexQuad(quad);
            }
        }
    }
}
