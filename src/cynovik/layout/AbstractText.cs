/*
 * Base for text layout entities, drawing the result of the abstract GetString with a font from the
 * named FontDescription, an optional drop shadow, and one of several scroll modes. The string is
 * case-transformed once and cached until marked dirty. Update advances m_ScrollOffset over time.
 * Draw reads that offset to place the text, measures the text lazily after ResetScrolling, and
 * moves ticker and vertical modes into their FINISHED states once the text has left the box.
 * Callers normally choose a mode with SetScrollMode or SetScrolling and then call ResetScrolling,
 * which sets the starting offset and requests the measurement.
 */
using System;
using Microsoft.Xna.Framework;
using cynovik.layout;
using Vectormath.Aos;

namespace cynovik.layout
{
  public abstract class AbstractText : AbstractColoredEntity
  {
    // Protected attributes
    protected String m_FontDescriptionId = null;
    /// <summary>
    /// Draw overrides the current alignments while scrolling; the original alignments are kept so
    /// that text which fits can return to its configured horizontal alignment.
    /// </summary>
    protected TextAlignment.HorizontalAlignment m_HorizontalAlignment = TextAlignment.HorizontalAlignment.LEFT;
    protected TextAlignment.VerticalAlignment m_VerticalAlignment = TextAlignment.VerticalAlignment.BASELINE;
    protected TextAlignment.HorizontalAlignment m_OriginalHorizontalAlignment = TextAlignment.HorizontalAlignment.LEFT;
    protected TextAlignment.VerticalAlignment m_OriginalVerticalAlignment = TextAlignment.VerticalAlignment.BASELINE;
    protected bool m_OverrideFontColor = false;
    protected Color m_CustomColor;

    // Internal attributes
    private CaseTransform m_CaseTransformOverride = CaseTransform.None;
    /// <summary>
    /// Cache for GetCaseTransformedString; it starts dirty so that the first read builds it.
    /// </summary>
    private String m_CaseTransformedString = null;
    private bool m_CaseTransformedStringDirty = true;
    /// <summary>
    /// The FINISHED states are never set by callers here; Draw enters them once ticker or vertical
    /// text has fully left its box.
    /// </summary>
    public enum ScrollMode {
      SCROLLMODE_STATIC, SCROLLMODE_SCROLLING,
      SCROLLMODE_TICKER, SCROLLMODE_TICKERFINISHED,
      SCROLLMODE_VERTICAL, SCROLLMODE_VERTICALFINISHED };
    private ScrollMode m_ScrollMode = ScrollMode.SCROLLMODE_STATIC;
    /// <summary>
    /// Offset in units of the box width (horizontal modes) or height (vertical mode); Update lowers
    /// it by 0.1 per second.
    /// </summary>
    private float m_ScrollOffset = 0;
    /// <summary>
    /// Seconds already waited before SCROLLING starts to move; Update waits until it reaches 0.5.
    /// </summary>
    private float m_ScrollDelay = 0;
    /// <summary>
    /// Set by ResetScrolling so the next Draw measures the text once; the measurement is the text
    /// width for horizontal modes and the wrapped height for vertical.
    /// </summary>
    private bool m_NeedsScrollMeasurement = false;
    private float m_ScrollMeasurement = 0;

    // Parent clip region
    private FloatRectangle m_ParentClipRegion;
    /// <summary>
    /// Once set, the clip used for scrolling text is cut down to this region.
    /// </summary>
    private bool m_ParentClipRegionSet = false;

    public abstract String GetString();

    /// <summary>
    /// Point-anchored drawing. The shadow alpha is alpha factor × shadow alpha × color alpha / 255;
    /// for example, with factor 1, shadow alpha 128 and color alpha 255 the result is 128. The
    /// Color here takes alpha first, then red, green and blue. The shadow is drawn before the main
    /// text, so the text sits on top.
    /// </summary>
    private void DrawString(SpriteGraphics sg, String str, float x, float y)
    {
      FontDescription fontDescr = LayoutData.GetInstance().
        GetFontDescription (m_FontDescriptionId);

      if (fontDescr.HasDropShadow ()) {
        Color shadowColor = fontDescr.GetDropShadowColor ();
        sg.SetColor (new Color (
          (byte)(GetAlphaFactor () * shadowColor.GetAlpha () *
            GetColor ().GetAlpha () / 255.0f),
          shadowColor.GetRed (),
          shadowColor.GetGreen (),
          shadowColor.GetBlue ()));
        sg.DrawString (str,
            x + fontDescr.GetDropShadowOffsetX (),
            y + fontDescr.GetDropShadowOffsetY (),
            new TextAlignment (m_HorizontalAlignment, m_VerticalAlignment));
      }

      sg.SetColor (GetColor ());
      sg.DrawString (str, x, y,
        new TextAlignment (m_HorizontalAlignment, m_VerticalAlignment));
    }

    /// <summary>
    /// Rectangle drawing with the same shadow-then-text order. The shadow alpha here leaves out the
    /// entity color's alpha, and every coordinate is truncated to int.
    /// </summary>
    private void DrawString(SpriteGraphics sg, String str, float x, float y, float w, float h)
    {
      FontDescription fontDescr = LayoutData.GetInstance().
        GetFontDescription (m_FontDescriptionId);

      if (fontDescr.HasDropShadow ()) {
        Color shadowColor = fontDescr.GetDropShadowColor ();
        sg.SetColor (new Color (
          (byte)(GetAlphaFactor () * shadowColor.GetAlpha ()),
          shadowColor.GetRed (),
          shadowColor.GetGreen (),
          shadowColor.GetBlue ()));
        sg.DrawString (str, new Rectangle (
            (int)(x + fontDescr.GetDropShadowOffsetX ()),
            (int)(y + fontDescr.GetDropShadowOffsetY ()),
            (int)w, (int)h),
          new TextAlignment (m_HorizontalAlignment, m_VerticalAlignment));
      }

      sg.SetColor (GetColor ());
      sg.DrawString (str, new Rectangle ((int)x, (int)y, (int)w, (int)h),
        new TextAlignment (m_HorizontalAlignment, m_VerticalAlignment));
    }

    protected CaseTransform GetCaseTransformOverride()
    {
      return m_CaseTransformOverride;
    }

    /// <summary>
    /// Scroll state, case override and parent clip are copied too, so a duplicate continues from
    /// the same point in its scroll; the cached transformed string is not copied.
    /// </summary>
    protected void DuplicateTo (AbstractText target)
    {
			base.DuplicateTo (target);
      target.m_FontDescriptionId = m_FontDescriptionId;
      target.m_HorizontalAlignment = m_HorizontalAlignment;
      target.m_VerticalAlignment = m_VerticalAlignment;
			target.m_OriginalHorizontalAlignment = m_OriginalHorizontalAlignment;
      target.m_OriginalVerticalAlignment = m_OriginalVerticalAlignment;
      target.m_OverrideFontColor = m_OverrideFontColor;
      target.m_CustomColor = m_CustomColor;
			target.m_ScrollMode = m_ScrollMode;
			target.m_ScrollOffset = m_ScrollOffset;
			target.m_ScrollDelay = m_ScrollDelay;
			target.m_NeedsScrollMeasurement = m_NeedsScrollMeasurement;
			target.m_ScrollMeasurement = m_ScrollMeasurement;
			target.m_CaseTransformOverride = m_CaseTransformOverride;
			target.m_ParentClipRegion = m_ParentClipRegion;
			target.m_ParentClipRegionSet = m_ParentClipRegionSet;
    }

    // Outside methods.
  	public AbstractText()
  	{
			m_ScrollMode = ScrollMode.SCROLLMODE_STATIC;
			m_ParentClipRegionSet = false;
  	}

    public void SetFontDescriptionId (String fontDescriptionId)
    {
      m_FontDescriptionId = fontDescriptionId;
    }

    public void SetAlignment (TextAlignment.HorizontalAlignment hAlignment,
      TextAlignment.VerticalAlignment vAlignment)
    {
      // Records the values as the originals as well, so scrolling can later restore the horizontal
      // alignment.
      m_HorizontalAlignment = hAlignment;
      m_VerticalAlignment = vAlignment;
      m_OriginalHorizontalAlignment = m_HorizontalAlignment;
      m_OriginalVerticalAlignment = m_VerticalAlignment;
    }

    public override void Draw(SpriteGraphics sg, TexturePack texturePack,
      float layoutX, float layoutY, float layoutWidth, float layoutHeight)
    {
      // 255 has bit 1 set, so a plain Draw always reaches the text pass.
      Draw (sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, 255);
    }

    public override void Draw(SpriteGraphics sg, TexturePack texturePack,
      float layoutX, float layoutY, float layoutWidth, float layoutHeight, int renderPass)
    {
      // Bit 1 (value 2) marks the text pass; passes 1 and 4 skip text, while 2, 3 and 255 draw it.
      if ((renderPass & 2) == 0) {
        return;
      }
      String str = GetCaseTransformedString ();
      // An empty string draws nothing, and the font is never looked up.
      if (str.Length == 0) {
        return;
      }

      FontDescription fontDescr = LayoutData.GetInstance().
        GetFontDescription (m_FontDescriptionId);
      sg.PushAppearance ();
      // Pop right away when there is no font, so pushes and pops stay balanced on this early
      // return.
      if (fontDescr.GetFont () == null) {
        sg.PopAppearance ();
        return;
      }
      sg.SetFont (fontDescr.GetFont ());

      // Vertex 0 is the anchor, giving the point position or the rectangle's top-left corner.
      float posX = m_Vertices [0].GetScreenX (layoutX, layoutWidth);
      float posY = m_Vertices [0].GetScreenY (layoutY, layoutHeight);

      sg.Push ();
      // The transform pivots on (posX × 1.5, posY × 1.5): it moves there, scales, rotates, then
      // moves back.
      if (m_HasRotationOrScale) {
        sg.Translate (posX * 1.5f, posY * 1.5f, 0);
        sg.Scale (m_ScaleX, m_ScaleY);
        sg.Rotate (m_Rotation);
        sg.Translate (-posX * 1.5f, -posY * 1.5f, 0);
      }

      // An entity that is neither a point nor a rectangle draws nothing, but still pops its
      // transform and appearance.
      if (IsPoint ()) {
        // Non-scrollable text is simple.
        DrawString (sg, str, posX, posY);

      } else if (IsRectangle ()) {
        // Rectangle; if scrolling, scroll and clip the text.
        float width = m_Vertices [1].GetScreenX (layoutX, layoutWidth) - posX;
        float height = m_Vertices [1].GetScreenY (layoutY, layoutHeight) - posY;

        // The flag is cleared before measuring, so each ResetScrolling costs one measurement. A
        // static mode leaves the measurement unchanged.
        if (m_NeedsScrollMeasurement) {
          m_NeedsScrollMeasurement = false;
          if (m_ScrollMode == ScrollMode.SCROLLMODE_SCROLLING ||
              m_ScrollMode == ScrollMode.SCROLLMODE_TICKER) {
            m_ScrollMeasurement = fontDescr.GetFont().MeasureStringBoundingBox(str).Width;
          } else if (m_ScrollMode == ScrollMode.SCROLLMODE_VERTICAL) {
            // Vertical height comes from wrapping the string at the box width, so a change in
            // width needs a fresh ResetScrolling to remeasure.
            STextLayout textLayout = sg.GetCachedSTextLayout ();
            textLayout.Layout (str, width, fontDescr.GetFont ());
            m_ScrollMeasurement = textLayout.GetHeight ();
          }
        }

        if (m_ScrollMode == ScrollMode.SCROLLMODE_STATIC) {
          if (m_ClipRegion != null) {
            sg.SetClip (m_ClipRegion);
          }
          DrawString (sg, str, posX, posY, width, height);
          // Clip is released if either the inherited flag or a clip region is present, which
          // matches the SetClip above or one set elsewhere.
          if (m_ClipRegionSet || m_ClipRegion != null) {
            sg.UnsetClip ();
          }

        } else if (m_ScrollMode == ScrollMode.SCROLLMODE_SCROLLING) {
          // Worked example: width 200 and text 300 give padding 50 and a loop length of 300+21+50
          // = 371; since 321 is not less than 200, the text scrolls.
          float textBBWidth = m_ScrollMeasurement;
          float separatorWidth = 21;
          float paddingWidth = width / 4;
          float totalWidth = textBBWidth + separatorWidth + paddingWidth;

          // Text that fits along with the separator is drawn still, at its configured horizontal
          // alignment.
          if (textBBWidth + separatorWidth < width) {
            m_HorizontalAlignment = m_OriginalHorizontalAlignment;
            DrawString (sg, str, posX, posY, width, height);
          } else {
            m_VerticalAlignment = TextAlignment.VerticalAlignment.VCENTER;
            m_HorizontalAlignment = TextAlignment.HorizontalAlignment.LEFT;

            float clipX = posX;
            float clipY = posY;
            float clipWidth = width;
            float clipHeight = height;

            // The local clip is intersected with the parent region edge by edge, so scrolled text
            // never draws outside the parent.
            if (m_ParentClipRegionSet) {
              // Clip to parent region if set.
              if (clipX < m_ParentClipRegion.Left) {
                clipX = m_ParentClipRegion.Left;
              }
              if (clipY < m_ParentClipRegion.Top) {
                clipY = m_ParentClipRegion.Top;
              }
              if (clipX + clipWidth > m_ParentClipRegion.Left + m_ParentClipRegion.Width) {
                clipWidth -= (clipX + clipWidth) - (m_ParentClipRegion.Left + m_ParentClipRegion.Width);
              }
              if (clipY + clipHeight > m_ParentClipRegion.Top + m_ParentClipRegion.Height) {
                clipHeight -= (clipY + clipHeight) - (m_ParentClipRegion.Top + m_ParentClipRegion.Height);
              }
            }

            sg.SetClip (new FloatRectangle (clipX, clipY, clipWidth, clipHeight));
            // Two copies one loop length apart give a seamless wrap. At offset -0.5 with a loop of
            // 371 they sit at posX-185.5 and posX+185.5. Text is centered vertically on the box's
            // middle line.
            DrawString (sg, str,  posX + totalWidth * m_ScrollOffset, posY + height/2);
            DrawString (sg, str,  posX + totalWidth * (m_ScrollOffset+1), posY + height/2);
            sg.UnsetClip ();
          }
        } else if (m_ScrollMode == ScrollMode.SCROLLMODE_TICKER) {
          float textBBWidth = m_ScrollMeasurement;
          // ResetScrolling starts the offset at 1, so the text enters at the right edge. With
          // width 200 and text 100 it moves 20 px/s and finishes once x < -100, that is when the
          // offset passes -0.5, about 15 s later.
          float resultingX = width * m_ScrollOffset;
          if (resultingX < -textBBWidth) {
            // The frame that switches to finished still draws the text.
            m_ScrollMode = ScrollMode.SCROLLMODE_TICKERFINISHED;
          }

          m_VerticalAlignment = TextAlignment.VerticalAlignment.VCENTER;
          m_HorizontalAlignment = TextAlignment.HorizontalAlignment.LEFT;
          sg.SetClip (new FloatRectangle (posX, posY, width, height));
          DrawString (sg, str, posX + resultingX, posY + height/2);
          sg.UnsetClip ();
        } else if (m_ScrollMode == ScrollMode.SCROLLMODE_VERTICAL) {
          // Starts one box height below the top (offset 1) and moves up. The passed height is
          // height - resultingY, so the draw box's bottom stays fixed at posY + height.
          float resultingY = height * m_ScrollOffset;
          float textHeight = m_ScrollMeasurement;
          if (resultingY < -textHeight) {
            m_ScrollMode = ScrollMode.SCROLLMODE_VERTICALFINISHED;
          }

          sg.SetClip (new FloatRectangle (posX, posY, width, height));
          DrawString (sg, str, posX, posY + resultingY, width, height - resultingY);
          sg.UnsetClip ();
        }
      }
      sg.Pop ();

      sg.PopAppearance ();
    }

    /// <summary>
    /// Static text does not move. SCROLLING first waits 0.5 s, and then every moving mode, FINISHED
    /// ones included, keeps lowering the offset by 0.1 per second.
    /// </summary>
    public override void Update(float timeStepSec)
    {
      if (m_ScrollMode == ScrollMode.SCROLLMODE_STATIC) {
        return;
      }

      if (m_ScrollMode == ScrollMode.SCROLLMODE_SCROLLING && m_ScrollDelay < 0.50f) {
        m_ScrollDelay += timeStepSec;
        return;
      }

      m_ScrollOffset -= timeStepSec * 0.1f;

      if (m_ScrollMode == ScrollMode.SCROLLMODE_SCROLLING) {

        // Only SCROLLING wraps, keeping the offset in (-1, 0]; for example -1.05 becomes -0.05.
        // Ticker and vertical offsets keep falling.
        while (m_ScrollOffset <= -1.0f) {
          m_ScrollOffset += 1.0f;
        }
      }
    }

    public TextAlignment.HorizontalAlignment GetHorizontalAlignment()
    {
      return m_HorizontalAlignment;
    }

    public TextAlignment.VerticalAlignment GetVerticalAlignment()
    {
      return m_VerticalAlignment;
    }

    public String GetFontDescriptionId()
    {
      return m_FontDescriptionId;
    }

    /// <summary>
    /// Measures the case-transformed string, so it matches what Draw renders.
    /// </summary>
    public FloatRectangle GetTextBoundingBox()
    {
      FontDescription fontDescr =
        LayoutData.GetInstance().GetFontDescription (m_FontDescriptionId);
      return new FloatRectangle (
        fontDescr.GetFont().MeasureStringBoundingBox(GetCaseTransformedString()));
    }

    public void SetScrolling(bool scrolling) {
      SetScrollMode (scrolling ? ScrollMode.SCROLLMODE_SCROLLING :
        ScrollMode.SCROLLMODE_STATIC);
    }

    public IFont GetFont() {
      FontDescription fontDescr =
        LayoutData.GetInstance().GetFontDescription (m_FontDescriptionId);
      return fontDescr.GetFont ();
    }

    public void SetCaseTransformOverride(CaseTransform cto) {
      m_CaseTransformOverride = cto;
      m_CaseTransformedStringDirty = true;
    }

    public void SetCaseTransformDirty() {
      m_CaseTransformedStringDirty = true;
    }

    /// <summary>
    /// The cache is rebuilt only after SetCaseTransformOverride or SetCaseTransformDirty; otherwise
    /// the earlier result of GetString is returned.
    /// </summary>
    public String GetCaseTransformedString() {
      if (m_CaseTransformedStringDirty) {
        m_CaseTransformedString = GetString ();
        ApplyCaseTransform (ref m_CaseTransformedString);
        m_CaseTransformedStringDirty = false;
      }

      return m_CaseTransformedString;
    }

    /// <summary>
    /// A static mode is left alone. SCROLLING restarts at offset 0 with its delay, ticker and
    /// vertical restart at 1 and leave any FINISHED state, and every moving mode asks Draw to
    /// remeasure.
    /// </summary>
    public void ResetScrolling()
    {
      if (m_ScrollMode == ScrollMode.SCROLLMODE_SCROLLING) {
        m_ScrollOffset = 0;
        m_ScrollDelay = 0;
        m_NeedsScrollMeasurement = true;
      } else if (m_ScrollMode == ScrollMode.SCROLLMODE_TICKER ||
          m_ScrollMode == ScrollMode.SCROLLMODE_TICKERFINISHED) {
        m_ScrollOffset = 1.0f;
        m_ScrollMode = ScrollMode.SCROLLMODE_TICKER;
        m_NeedsScrollMeasurement = true;
      } else if (m_ScrollMode == ScrollMode.SCROLLMODE_VERTICAL ||
          m_ScrollMode == ScrollMode.SCROLLMODE_VERTICALFINISHED) {
        m_ScrollOffset = 1.0f;
        m_ScrollMode = ScrollMode.SCROLLMODE_VERTICAL;
        m_NeedsScrollMeasurement = true;
      }
    }

    /// <summary>
    /// Offset and measurement are not touched here; the measurement is requested only by
    /// ResetScrolling, so call that after changing the mode.
    /// </summary>
    public void SetScrollMode(ScrollMode scrollMode) {
      m_ScrollMode = scrollMode;
    }

    public Boolean IsTickerFinished() {
      return m_ScrollMode == ScrollMode.SCROLLMODE_TICKERFINISHED;
    }

    public Boolean IsVerticalScrollFinished() {
      return m_ScrollMode == ScrollMode.SCROLLMODE_VERTICALFINISHED;
    }

    /// <summary>
    /// A non-None override wins over the font's transform; None defers to the font. Uppercase is
    /// checked before lowercase, and anything else leaves the string unchanged.
    /// </summary>
    public void ApplyCaseTransform(ref String s) {
      FontDescription fontDescr =
        LayoutData.GetInstance().GetFontDescription (m_FontDescriptionId);

      Boolean overrideMakesLowec = GetCaseTransformOverride () == CaseTransform.Lowercase;
      Boolean fontMakesLowec = GetCaseTransformOverride () == CaseTransform.None &&
          fontDescr.GetCaseTransform () == CaseTransform.Lowercase;
      Boolean overrideMakesUpvoc = GetCaseTransformOverride () == CaseTransform.Uppercase;
      Boolean fontMakesUpvoc = GetCaseTransformOverride () == CaseTransform.None &&
          fontDescr.GetCaseTransform () == CaseTransform.Uppercase;
      Boolean isLowec = overrideMakesLowec || fontMakesLowec;
      Boolean isUpvoc = overrideMakesUpvoc || fontMakesUpvoc;

      if (isUpvoc) {
        s = s.ToUpper ();
      } else if (isLowec) {
        s = s.ToLower ();
      }
    }

    /// <summary>
    /// Applies the same case transform Draw would use, so the glyphs prepared for this font match
    /// the characters that will be drawn.
    /// </summary>
    public void PrepareGlyphs(String s_) {
      String s = s_;
      ApplyCaseTransform (ref s);

      SpriteGraphics sg = SpriteGraphics.GetSpriteGraphics ();
      GlyphBuffer gb = sg.GetGlyphBuffer ();
      gb.PrepareCharactersInString (GetFont (), s);
    }

    /// <summary>
    /// Takes effect only in SCROLLING mode when the text overflows, where Draw intersects its clip
    /// with this region.
    /// </summary>
    public void SetParentClipRegion(FloatRectangle parentClip)
    {
      m_ParentClipRegion = parentClip;
      m_ParentClipRegionSet = true;
    }
  }
}
