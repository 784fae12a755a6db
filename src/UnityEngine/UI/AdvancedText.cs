/*
 * Renders UI text with an optional drop shadow beneath each glyph. OnPopulateMesh lays the text
 * out with the cached generator, then scales and pixel-snaps each glyph quad. When a shadow type
 * is set, a first pass adds a recoloured copy of each quad moved down by an amount chosen by
 * effectType. A second pass then adds the normal glyph quads after the shadows. While any effect
 * is set, both passes store each glyph's font-texture UV rectangle in the vertex tangents, and
 * changing effectType marks the vertices dirty so the mesh is rebuilt.
 */
using System.Collections.Generic;

namespace UnityEngine.UI {
    [AddComponentMenu("UI/AdvancedText", 12)]
    [RequireComponent(typeof(CanvasRenderer))]
    [RequireComponent(typeof(RectTransform))]
 public class AdvancedText : Text {
  /// <summary>
  /// OUTLINE only tags quads with their UV bounds; each OUTLINE_SHADOW_n value also emits a shadow
  /// copy moved down by n units.
  /// </summary>
  public enum TextEffectType {
   NONE,
   OUTLINE, 
   OUTLINE_SHADOW_3,
   OUTLINE_SHADOW_5,
   OUTLINE_SHADOW_9,
  } 
   public TextEffectType effectType
   {
    get { return m_EffectType; }
    set
    {
     // Only a real change dirties the vertices, so assigning the current value again does not
     // trigger a mesh rebuild.
     if(m_EffectType != value)
     {
      m_EffectType = value;
      SetVerticesDirty();
     }
    }
   }

   /// <summary>
   /// Colour given to the shadow copies; it stays black unless code sets it, because no member of
   /// this class changes it.
   /// </summary>
   Color m_EffectColor = Color.black;
   [SerializeField] TextEffectType m_EffectType;

   /// <summary>
   /// Scratch quad reused for every glyph in both passes and refilled from the generator's vertices
   /// each time, so the shadow recolour and offset do not carry over into the text pass.
   /// </summary>
   readonly UIVertex[] m_TempVerts = new UIVertex[4];

   protected override void OnPopulateMesh(VertexHelper toFill)
   {
    if (font == null)
    {
     return;
    }

    // We don't care if we the font Texture changes while we are doing our Update.
    // The end result of cachedTextGenerator will be valid for this instance.
    // Otherwise the rebuild callback could fire in the middle of this update.
    m_DisableFontTextureRebuiltCallback = true;

    Vector2 extents = rectTransform.rect.size;

    var settings = GetGenerationSettings(extents);
    cachedTextGenerator.PopulateWithErrors(text, settings, gameObject );

    // Apply the offset to the vertices
    IList<UIVertex> verts = cachedTextGenerator.verts;
    // The generator's last four vertices are dropped; with an empty vertex list vertCount becomes
    // -4 and neither loop runs.
    float unitsPerPixel = 1 / pixelsPerUnit;
    //Last 4 verts are always a new line... (\n)
    int vertCount = verts.Count - 4;
    // Snap offset taken from the first vertex: if it scales to x 10.3 and PixelAdjustPoint snaps
    // it to 10, every vertex is shifted by -0.3 so the glyphs land on pixel boundaries.
    Vector2 roundingOffset = verts.Count > 0 ? new Vector2(verts[0].position.x, verts[0].position.y) * unitsPerPixel : Vector2.zero;
    roundingOffset = PixelAdjustPoint(roundingOffset) - roundingOffset;
    toFill.Clear();
    bool isRoundingEnabled = roundingOffset != Vector2.zero;
    //描边阴影效果
          //添加 outLineEffect 点阵数据
    for (int i = 0; i < vertCount; i += 4)
    {
     // Skip zero-width quads whose first two corners coincide.
     if (verts[i].position == verts[i + 1].position) { continue; }
     for (int j = 0; j < 4; ++j)
     {
      m_TempVerts[j] = verts[i + j];
      m_TempVerts[j].position *= unitsPerPixel;
      if (isRoundingEnabled)
      {
       m_TempVerts[j].position.x += roundingOffset.x;
       m_TempVerts[j].position.y += roundingOffset.y;
      }
     }
     //do outlineEffect
     if (m_EffectType!=TextEffectType.NONE )
     {
      //盒子器位置
      var beginUV = m_TempVerts[0].uv0;//左上
      var endUV = m_TempVerts[2].uv0;//右下
      // Swap the corners if needed so the packed rectangle always starts with the smaller U.
      if (beginUV.x>endUV.x)
      {
       beginUV = m_TempVerts[2].uv0;//左上
       endUV = m_TempVerts[0].uv0;//右下
      }
      // Pack the glyph's UV rectangle into the tangent of all four corners so every vertex carries
      // its glyph's bounds in the font texture.
      Vector4 mUV = new Vector4(beginUV.x, beginUV.y, endUV.x, endUV.y);
      m_TempVerts[0].tangent = mUV;
      m_TempVerts[1].tangent = mUV;
      m_TempVerts[2].tangent = mUV;
      m_TempVerts[3].tangent = mUV;

      if (m_EffectType!=TextEffectType.OUTLINE)
      {
       ApplyColor(m_TempVerts, (Color32)m_EffectColor);
       // For example, OUTLINE_SHADOW_5 moves a corner at y 20 down to 15; the x offset is zero in
       // every branch.
       if (m_EffectType==TextEffectType.OUTLINE_SHADOW_3)
       {
        ApplyOffestX(m_TempVerts, 0);
        ApplyOffestY(m_TempVerts, -3); 
       }
       
       else if(m_EffectType == TextEffectType.OUTLINE_SHADOW_5)
       {
        ApplyOffestX(m_TempVerts, 0);
        ApplyOffestY(m_TempVerts, -5); 
       }
       
       else if (m_EffectType == TextEffectType.OUTLINE_SHADOW_9)
       {
        ApplyOffestX(m_TempVerts, 0);
        ApplyOffestY(m_TempVerts, -9); 
       }
       
       else   
       {
        ApplyOffestX(m_TempVerts, 0);
        ApplyOffestY(m_TempVerts, -10); 
       }
       // All shadow quads are added before any text quad, so they come first in the mesh.
       toFill.AddUIVertexQuad(m_TempVerts);
      }
     }
    }
          //添加文字
    for (int i = 0; i < vertCount; i += 4) {
     if (verts[i].position == verts[i + 1].position) { continue; }
     for (int j = 0; j < 4; ++j) {
      m_TempVerts[j] = verts[i + j];
      m_TempVerts[j].position *= unitsPerPixel;
      if (isRoundingEnabled)
      {
       m_TempVerts[j].position.x += roundingOffset.x;
       m_TempVerts[j].position.y += roundingOffset.y;
      }
     }

     if (m_EffectType!=TextEffectType.NONE )
     {

      // Same UV packing as the first pass, so text and shadow quads use the same tangent layout.
      Vector2 beginUV = m_TempVerts[0].uv0;//左上
      Vector2 endUV = m_TempVerts[2].uv0;//右下
      if (beginUV.x>endUV.x)
      {
       beginUV = m_TempVerts[2].uv0;//左上
       endUV = m_TempVerts[0].uv0;//右下
      }

      Vector4 mUV = new Vector4(beginUV.x, beginUV.y, endUV.x, endUV.y);
      m_TempVerts[0].tangent = mUV;
      m_TempVerts[1].tangent = mUV;
      m_TempVerts[2].tangent = mUV;
      m_TempVerts[3].tangent = mUV;
     }

     toFill.AddUIVertexQuad(m_TempVerts);
    }

    // Font texture rebuild callbacks are allowed again only after both passes have finished.
    m_DisableFontTextureRebuiltCallback = false;
   }

    /// <summary>
    /// These helpers write all four corners of a quad in place, so the array must hold at least
    /// four vertices.
    /// </summary>
    void ApplyColor(UIVertex[] vertexs ,Color32 effectColor)
    {
     vertexs[0].color = effectColor;
     vertexs[1].color = effectColor;
     vertexs[2].color = effectColor;
     vertexs[3].color = effectColor;
    }

    void ApplyOffestX(UIVertex[] vertexs, float v)
    {
     vertexs[0].position.x += v;
     vertexs[1].position.x += v;
     vertexs[2].position.x += v;
     vertexs[3].position.x += v;
    }

    void ApplyOffestY(UIVertex[] vertexs, float v )
    {
     vertexs[0].position.y += v;
     vertexs[1].position.y += v;
     vertexs[2].position.y += v;
     vertexs[3].position.y += v;
    }
  }
}
