/*
 * Holds an entity's color state and derives the color to draw: a base color scaled by an alpha
 * factor and tinted by a modulation color, plus a blend mode. Colors are built as (alpha, red,
 * green, blue), as SetAlpha and SetRGB show.
 */
using microedition.m3g;

namespace cynovik.layout
{
	public abstract class AbstractColoredEntity : Entity
	{		
		#region Fields 

		float m_AlphaFactor;
		Color m_Color;
		protected int m_BlendMode;
		Color m_ModulationColor;

		#endregion

		#region Cstor

		public AbstractColoredEntity()
		{
			m_BlendMode = 64;
			m_AlphaFactor = 1.0f;
			m_Color = new Color(255, 255, 255, 255);
			m_ModulationColor = new Color(255, 255, 255, 255);
		}

		#endregion

		#region Getters & Setters

		public void SetColor(Color color)
		{
			m_Color = color;
		}

		public void SetAlpha(byte alpha)
		{
			m_Color = new Color(alpha, m_Color.GetRed(), m_Color.GetGreen(), m_Color.GetBlue());
		}

		public void SetRGB(byte r, byte g, byte b)
		{
			m_Color = new Color(m_Color.GetAlpha(), r, g, b);
		}

		public void SetBlendMode(int blendMode)
		{
			m_BlendMode = blendMode;
		}

		public void SetAlphaFactor(float alphaFactor)
		{
			m_AlphaFactor = alphaFactor;
		}

		public void SetModulationColor(Color color)
		{
			m_ModulationColor = color;
		}

		public Color GetColor()
		{
			// Alpha is clamped so a factor above 1 cannot overflow a byte, e.g. 2.0 × 200 = 400
			// becomes 255. Each RGB channel is multiplied by the modulation channel over 255, so
			// red 200 with modulation 128 gives 25600 / 255 = 100. The modulation alpha is not
			// used.
			float r = m_AlphaFactor * m_Color.GetAlpha();
			return new Color(
				(byte)cynovik.math.math.clamp(r, 0, 255),
				(byte)((m_Color.GetRed() * m_ModulationColor.GetRed()) / 255),
				(byte)((m_Color.GetGreen() * m_ModulationColor.GetGreen()) / 255),
				(byte)((m_Color.GetBlue() * m_ModulationColor.GetBlue()) / 255));
		}

		public int GetBlendMode()
		{
			return m_BlendMode;
		}
		#endregion

		#region Animation

		protected void DuplicateTo(AbstractColoredEntity target)
		{
			// The target keeps its own modulation color, since it is not copied.
			base.DuplicateTo (target);
			target.m_BlendMode = m_BlendMode;
			target.m_Color = m_Color;
			target.m_AlphaFactor = m_AlphaFactor;
		}

		protected float GetAlphaFactor()
		{
			return m_AlphaFactor;
		}

		#endregion
	}
}
