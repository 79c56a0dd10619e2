/*
 * Draws one quad that covers the layer, tinted by stored RGB and optionally textured with a UV
 * sub-region, and driven by the fade alpha inherited from FadeLayer. OnDraw skips a zero alpha and
 * otherwise clamps the alpha between s_MinAlpha and m_MaxAlpha, writing the clamped value back. It
 * then squares the alpha's normalised value to ease the fade and fills or textures the layer's
 * full width and height. SetAlpha and SetColour(Color) pin the alpha and set the fade direction to
 * FADE_NONE, while SetColour(r, g, b) changes only the tint.
 */
using cynovik;
using microedition.m3g;

namespace sydaro.layers
{
  public class SFXQuadLayer : FadeLayer
  {
    /// <summary>
    /// Unlike the constructor that takes fade parameters, this one creates no texture, so OnDraw
    /// uses FillRect until SetTexture is called.
    /// </summary>
    public SFXQuadLayer()
    {
      m_Blending = 1 << 6;
    }

    public SFXQuadLayer(float fadeDuration, float r, float g, float b) : this(fadeDuration, r, g, b, 255.0f)
    {
    }

    public SFXQuadLayer(float fadeDuration, float r, float g, float b, float maxAlpha) : base(fadeDuration, r, g, b, maxAlpha)
    {
      m_Blending = 1 << 6;
      m_Texture = new Texture2D();
    }

    public override void OnDraw(SpriteGraphics sg)
    {
      // A zero alpha returns before blending is set or any clamping is done.
      if (m_FadeAlpha == 0)
        return;

      sg.SetBlending(m_Blending);
      
      if (m_FadeAlpha > m_MaxAlpha)
        m_FadeAlpha = m_MaxAlpha;
      else if (m_FadeAlpha < s_MinAlpha)
        m_FadeAlpha = s_MinAlpha;

      // When the alpha sits exactly at s_MinAlpha, nothing is drawn, although the blending mode
      // has already been applied.
      if (m_FadeAlpha > s_MinAlpha)
      {
        // The normalised alpha is squared and scaled back up. For example, m_FadeAlpha 128 gives
        // 128/255 ≈ 0.502, which squares to ≈ 0.252 and multiplies back to a byte of 64.
        float alpha = m_FadeAlpha / 255.0f;
        alpha = alpha * alpha * 255.0f;
        sg.SetColor(new Color((byte) alpha, (byte) m_R, (byte) m_G, (byte) m_B));
        if (m_Texture != null)
          sg.DrawTextureRegion(0, 0, GetWidth(), GetHeight(), m_Texture, m_U1, m_V1, m_U2, m_V2);
        else
          sg.FillRect(0, 0, GetWidth(), GetHeight());
      }
    }

    public void SetBlending(int blendmode)
    {
      m_Blending = blendmode;
    }

    /// <summary>
    /// This also sets the fade direction to FADE_NONE, as SetColour(Color) does.
    /// </summary>
    public void SetAlpha(float alpha)
    {
      m_FadeAlpha = alpha;
      m_FadeDirection = FadeDirection.FADE_NONE;
    }

    public void SetColour(float r, float g, float b)
    {
      m_R = r;
      m_G = g;
      m_B = b;
    }

    public void SetColour( Color colour )
    {
      m_FadeDirection = FadeDirection.FADE_NONE;
      m_FadeAlpha = colour.GetAlpha();
      m_R = colour.GetRed();
      m_G = colour.GetGreen();
      m_B = colour.GetBlue();
    }

    public void SetTexture(Texture2D texture)
    {
      m_Texture = texture;
    }

    /// <summary>
    /// These values are passed straight to DrawTextureRegion in OnDraw. They have no effect while
    /// m_Texture is null.
    /// </summary>
    public void SetTextureRegion(float u1, float v1, float u2, float v2)
    {
      m_U1 = u1;
      m_U2 = u2;
      m_V1 = v1;
      m_V2 = v2;
    }

    public float GetAlpha()
    {
      return m_FadeAlpha;
    }

    public float GetR()
    {
      return m_R;
    }

    public float GetG()
    {
      return m_G;
    }

    public float GetB()
    {
      return m_B;
    }

    protected int m_Blending;
    protected Texture2D m_Texture;
    protected float m_U1;
    protected float m_V1;
    protected float m_U2;
    protected float m_V2;
  }
}
