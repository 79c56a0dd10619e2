/*
 * Base for layout entities drawn from a named texture image, carrying a default color and four
 * relative clip edges. DrawFromPackList draws only in passes whose bit 0 is set, and only from the
 * first pack in the list that contains the image. SetClip stores the edges and raises the
 * inherited clip flag; UnsetClip only lowers the flag. Hit testing and size report false and zero
 * here.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using cynovik.layout;
using Vectormath.Aos;

namespace cynovik.layout
{
  public abstract class AbstractImageEntity : AbstractColoredEntity
  {
    protected String m_TextureImageName = null;

    /// <summary>
    /// Color restored by ResetColor; the string constructor sets it to opaque white.
    /// </summary>
    protected Color m_DefaultColor;
    /// <summary>
    /// The four clip edges are relative values; the string constructor sets each to 0.
    /// </summary>
    protected float m_ClipXLeftRel;
    protected float m_ClipXRightRel;
    protected float m_ClipYTopRel;
    protected float m_ClipYBottomRel;

    protected AbstractImageEntity ()
    {
    }
    
    /// <summary>
    /// Copies the inherited state first, then the texture name, default color and clip edges.
    /// </summary>
    protected void DuplicateTo (AbstractImageEntity target)
    {
			// Runs the base copy first, so the texture name, default color and clip edges are set
			// on the target after the inherited state.
			base.DuplicateTo (target);
      target.m_TextureImageName = m_TextureImageName;
			target.m_DefaultColor = m_DefaultColor;
      target.m_ClipXLeftRel = m_ClipXLeftRel;
			target.m_ClipXRightRel = m_ClipXRightRel;
			target.m_ClipYTopRel = m_ClipYTopRel;
      target.m_ClipYBottomRel = m_ClipYBottomRel;
    }

  	public AbstractImageEntity(String textureImageName)
  	{
      m_TextureImageName = textureImageName;
      m_DefaultColor = new Color((Byte)255, (Byte)255, (Byte)255, (Byte)255);
      m_ClipXLeftRel = 0.0f;
      m_ClipXRightRel = 0.0f;
      m_ClipYTopRel = 0.0f;
      m_ClipYBottomRel = 0.0f;
  	}

    public override void Draw (SpriteGraphics sg, TexturePack texturePack,
      float layoutX, float layoutY, float layoutWidth, float layoutHeight)
    {
      // Pass value 255 has every low bit set, so a plain Draw behaves like a draw in all passes.
      Draw (sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, 255);
    }

    public override void Draw (SpriteGraphics sg, TexturePack texturePack,
      float layoutX, float layoutY, float layoutWidth, float layoutHeight, int pass)
    {
      base.Draw (sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, pass);
    }

    public override void DrawFromPackList(SpriteGraphics sg, List<TexturePack> texturePackList,
      float layoutX, float layoutY, float layoutWidth, float layoutHeight, int renderPass)
    {
      // Bit 0 marks the image pass; for example pass 2 skips image entities, while passes 1, 3 and
      // 255 draw them.
      if ((renderPass & 1) == 0) {
        return;
      }
      // Packs are tried in list order; the first pack whose GetImage returns non-null is drawn and
      // the rest are ignored, and if none has the image nothing is drawn.
      foreach (TexturePack texturePack in texturePackList) {
        if (texturePack.GetImage (m_TextureImageName) != null) {
          Draw (sg, texturePack, layoutX, layoutY, layoutWidth, layoutHeight, renderPass);
          return;
        }
      }
    }

    public void ResetColor()
    {
      SetColor (m_DefaultColor);
    }
    
    public void SetClip(float xLeftRel, float xRightRel,
      float yTopRel, float yBottomRel)
		{
			m_ClipXLeftRel = xLeftRel;
			m_ClipXRightRel = xRightRel;
			m_ClipYTopRel = yTopRel;
      m_ClipYBottomRel = yBottomRel;
			// The inherited clip flag is set here, so callers can set the edges without touching
			// it.
			m_ClipRegionSet = true;
		}

	  public void UnsetClip()
		{
			// Only the flag is cleared; the stored edges remain and apply again on the next
			// SetClip.
			m_ClipRegionSet = false;
		}

    public override bool ContainsPoint(float layoutX, float layoutY,
      float layoutWidth, float layoutHeight, float pointX, float pointY)
    {
      // Never reports a hit, whatever the point.
      return false;
    }

    public override float GetHeight()
    {
      return 0;
    }

    public override float GetWidth()
    {
      return 0;
    }

    public String GetTextureImageName() 
    {
			return m_TextureImageName;
    }

    public void SetTextureImageName(String textureImageName) 
    {
      m_TextureImageName = textureImageName;
    }
  }
}
