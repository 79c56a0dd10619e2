/*
 * Rotates and offsets the disc backing entities of a cop or racer HUD found inside the layout
 * given to SetLayout. A DISC_COP sublayout marks the cop HUD and sets m_HighlightLayout, which the
 * other methods use only to choose DISC_STARS_HUD over DISC_NUMBERS. A DISC_RACER sublayout marks
 * the racer HUD. Each method does nothing until a backing layout is found.
 */
using cynovik;
using cynovik.layout;

namespace sydaro.ui
{
	public class DiscBacking
	{
		private float m_AnimationTimeSecs;
		private Layout m_BackingLayout;
		private Layout m_HighlightLayout;
		
		public DiscBacking()
		{	
			m_AnimationTimeSecs = 0.0f;
			m_BackingLayout		= null;
			m_HighlightLayout	= null;
		}
 
		public void Update(Timestep timestep)
		{		
			// Time accumulates from creation, so the rotation is absolute: DISC_BG turns at -0.05π
			// rad/s, one full turn every 40 seconds.
			m_AnimationTimeSecs += timestep.GetSeconds();
			if (m_BackingLayout != null)
			{				
				// Rotate outter backing
				m_BackingLayout.SetImageRotation("DISC_BG", m_AnimationTimeSecs * -Microsoft.Xna.Framework.MathHelper.PiOver2 * 0.1f);
				// DISC_LOGO is multiplied by zero, so it stays unrotated; stars or numbers turn at
				// -0.2π rad/s, one turn every 10 seconds.
				m_BackingLayout.SetImageRotation("DISC_LOGO", m_AnimationTimeSecs * 0.0f);
				
				// Rotate highlight
				if (m_HighlightLayout != null)
				{
					// Highlight HUD
					m_BackingLayout.SetEntityRotation("DISC_STARS_HUD", m_AnimationTimeSecs * -Microsoft.Xna.Framework.MathHelper.Pi * 0.2f);
				}
				else
				{
					// Racer HUD
					m_BackingLayout.SetEntityRotation("DISC_NUMBERS", m_AnimationTimeSecs * -Microsoft.Xna.Framework.MathHelper.Pi * 0.2f, 0.5f, 0.568f);
				}
			}	
		}

		/// <summary>
		/// Sets absolute angles without touching the accumulated time, so the next Update replaces
		/// them with time-based angles.
		/// </summary>
		public void SetCountdownRotation(float rotationRad)
		{
			if(m_BackingLayout != null)
			{
				// Outter backing
				m_BackingLayout.SetImageRotation("DISC_BG", rotationRad);
				m_BackingLayout.SetImageRotation("DISC_LOGO", 0.0f);
				
				if (m_HighlightLayout != null)
				{
					// Highlight HUD
					m_BackingLayout.SetEntityRotation("DISC_STARS_HUD", rotationRad);
				}
				else
				{
					// Racer HUD
					m_BackingLayout.SetEntityRotation("DISC_NUMBERS", rotationRad, 0.5f, 0.568f);
				}
			}
		}

		public void SetLayoutOffset(float offsetX, float offsetY)
		{
			if (m_BackingLayout != null)
			{
				m_BackingLayout.GetEntity("DISC_BG").SetAnchorOffset(offsetX, offsetY);
				m_BackingLayout.GetEntity("DISC_LOGO").SetAnchorOffset(offsetX, offsetY);
				m_BackingLayout.GetEntity("UI_DISC_BG_HUD").SetAnchorOffset(offsetX, offsetY);
				
				if (m_HighlightLayout != null)
				{
					m_BackingLayout.GetEntity("DISC_STARS_HUD").SetAnchorOffset(offsetX, offsetY);	
				}
				else
				{
					m_BackingLayout.GetEntity("DISC_NUMBERS").SetAnchorOffset(offsetX, offsetY);
				}
			}
		}

		public void SetLayout(Layout layout)
		{
			// Both fields are cleared first, so a layout without either sublayout leaves the
			// backing disabled.
			m_BackingLayout = null;
			m_HighlightLayout = null;

			if (layout == null)
			{
				// No backing to pull from.
				return;
			}

			// Find the backing layout for the cop/racer HUD.
			SubLayout backingSubLayout = layout.GetSubLayout("DISC_COP");
			if (backingSubLayout != null)
			{
				m_BackingLayout = backingSubLayout.GetLayout();

				// Cop HUD, grab the HUD highlight layout
				SubLayout highlightSubLayout = m_BackingLayout.GetSubLayout("DISC_STARS_HUD");
				// The cop HUD expects a DISC_STARS_HUD sublayout inside its backing.
				m_HighlightLayout = highlightSubLayout.GetLayout();
			}
			else
			{
				// Racer HUD, find that layout
				backingSubLayout = layout.GetSubLayout("DISC_RACER");
				if (backingSubLayout != null)
				{
					m_BackingLayout = backingSubLayout.GetLayout();
				}
			}
		}
	}
}
