/*
 * Implements two pointer-driven widgets. ToggleButton pairs a left and a right Button taken from
 * named sub-layouts, and clears one's selection whenever the other reports handling an event.
 * Slider maps a pointer coordinate between two screen-space extents to a position from 0 to 1. It
 * shows that position by moving a button entity, and optionally a helper rectangle, through anchor
 * offsets given as a fraction of the view size. ToggleButton ignores events until a layout is set,
 * and Slider needs its button entity before any call that updates its position.
 */
using cynovik;
using cynovik.layout;
using sydaro.ui;

namespace sydaro.ui
{
	public class ToggleButton
	{
		private Button		m_LeftButton;
		private Button		m_RightButton;
		
		Layout	m_Layout;
		
		public ToggleButton()
		{
			m_LeftButton = new Button();
			m_RightButton = new Button();
		}

		/// <summary>
		/// Both buttons see every event, left first. A button that returns true clears the other's
		/// selection.
		/// </summary>
		public void OnEvent(cynovik.Event event_)
		{
			if(m_Layout != null) {
				
				if(m_LeftButton.OnEvent(event_)) {
					m_RightButton.SetSelected(false);
				}
				
				if(m_RightButton.OnEvent(event_)) {
					m_LeftButton.SetSelected(false);
				}
			}
		}
		
		public void SetUpUIEntityColour(Color color)
		{
			if(m_LeftButton != null && m_RightButton != null)
			{
				m_LeftButton.SetUpUIEntityColour(color);
				m_RightButton.SetUpUIEntityColour(color);
			}
		}
		
		/// <summary>
		/// Passing null clears the layout, after which OnEvent ignores all events. A missing
		/// sub-layout leaves that button unconfigured without error.
		/// </summary>
		public void SetLayout(Layout layout)
		{
			m_Layout = layout;
			if(m_Layout != null) {
				
				if( m_Layout.GetSubLayout("UI_BUTTON_ROUNDED_ANGLE_LARGE_L") != null) {
					m_LeftButton.SetSubLayout( m_Layout.GetSubLayout("UI_BUTTON_ROUNDED_ANGLE_LARGE_L") ); 
					m_LeftButton.SetupDefaultEntities();
					m_LeftButton.SetSelected(false); //Off
					m_LeftButton.SetStaySelected(true);
				}
				
				if( m_Layout.GetSubLayout("UI_BUTTON_ROUNDED_ANGLE_LARGE_R") != null) {
					m_RightButton.SetSubLayout( m_Layout.GetSubLayout("UI_BUTTON_ROUNDED_ANGLE_LARGE_R") ); 
					m_RightButton.SetupDefaultEntities();
					m_RightButton.SetSelected(false);
					m_RightButton.SetStaySelected(true);
				}
			}
		}
		
		public void SetParentLayoutRect(FloatRectangle parentLayoutRect)
		{
			if( m_LeftButton != null && m_RightButton != null ) {
				m_LeftButton.SetParentLayoutRect(parentLayoutRect);
				m_RightButton.SetParentLayoutRect(parentLayoutRect);
			}
		}
		
		public void SetLeftDownEntity( AbstractColoredEntity colouredEntity )
		{
			if(m_LeftButton != null) {
				m_LeftButton.SetDownEntity(colouredEntity);
			}
		}
		
		public void SetRightDownEntity( AbstractColoredEntity colouredEntity )
		{
			if(m_RightButton != null) {
				m_RightButton.SetDownEntity(colouredEntity);
			}
		}
		
		public void SetLeftSelected( bool selected )
		{
			if(m_LeftButton != null) {
				m_LeftButton.SetSelected(selected);
			}
		}
		public void SetRightSelected( bool selected )
		{
			if(m_RightButton != null) {
				m_RightButton.SetSelected(selected);
			}
		}
		
	}
	
	
	public class Slider
	{
		public enum SliderType
		{
			SLIDERTYPE_NONE = 0,
			SLIDERTYPE_HORIZONTAL,
			SLIDERTYPE_VERTICAL,
			SLIDERTYPE_COUNT
		};

		private Entity		m_SliderButtonEntity;
		private Entity		m_HelperRectEntity;
		/// <summary>
		/// Screen coordinates of the slider's two ends along its axis; SetPosition normalises
		/// against them and UpdatePosition maps back into them.
		/// </summary>
		private float		m_Min;
		private float		m_Max;
		private SliderType	m_SliderType;
		/// <summary>
		/// Kept between 0 and 1 when set through SetPosition; SetNormalisedPosition stores its
		/// argument as given.
		/// </summary>
		private float		m_CurrentNormalisedPosition;

		/// <summary>
		/// Set by a press inside the slider's area and cleared by release or cancel; move events
		/// change the position only while it is set.
		/// </summary>
		private bool	m_Pressed;
		private bool	m_UseEntityMidPoint;

		public Slider()
		{
			m_Min = 0.0f;
			m_Max = 0.0f;
			m_SliderType = SliderType.SLIDERTYPE_NONE;
			m_CurrentNormalisedPosition = 0.0f;
			m_Pressed = false;
			m_SliderButtonEntity = null;
			m_UseEntityMidPoint = false;
			m_HelperRectEntity = null;
		}

		/// <summary>
		/// Resets both entities' anchor offsets to zero, removing the displacement this slider
		/// applied.
		/// </summary>
		public void Dispose()
		{
			if( m_SliderButtonEntity != null )
			{
				m_SliderButtonEntity.SetAnchorOffset(0.0f, 0.0f);
			}
			if( m_HelperRectEntity != null )
			{
				m_HelperRectEntity.SetAnchorOffset(0.0f, 0.0f);
			}
		}

		public void SetHelperRectEntity(Entity helperRectEntity) { m_HelperRectEntity = helperRectEntity; }

		public void SetSliderButtonEntity(Entity sliderButtonEntity) { m_SliderButtonEntity = sliderButtonEntity; }
		public void SetSliderType(SliderType slidertype) { m_SliderType = slidertype; }
		/// <summary>
		/// SetExtents, SetPosition and SetNormalisedPosition all end in UpdatePosition, which uses
		/// the button entity, so SetSliderButtonEntity must be called first. SetSliderType should
		/// also come first, or the offset is only reset to zero.
		/// </summary>
		public void SetExtents(float min, float max) { m_Min = min; m_Max = max; UpdatePosition(); }
		public void SetPosition(float screenPosition)
		{
			// The position in that is returned in the onEvent is in screen units
			// We need to get the normalised position from being between the min and max
			float normalised = (screenPosition - m_Min) / (m_Max - m_Min); // Normalise it
			normalised = general.math.MathUtilities.Clamp(normalised, 0.0f, 1.0f); // Clamp it

			SetNormalisedPosition(normalised); // Set it
		}
		public void SetNormalisedPosition(float position)
		{
			m_CurrentNormalisedPosition = position;
			UpdatePosition();
		}
		public float GetNormalisedPosition() { return m_CurrentNormalisedPosition; }
		public void UseEntityMidPoint(bool useEntityMidPoint) { m_UseEntityMidPoint = useEntityMidPoint; }

		public void OnEvent(Event event_)
		{
			float width = cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
			float height = cynovik.app.Application.GetApplication().GetM3GView().GetHeight();
			// Vertex 0 of the helper rectangle, in screen pixels, gives the near edge of the hit
			// strip across the slider's axis. Without a helper rectangle no press is accepted.
			float posX = m_HelperRectEntity != null ? m_HelperRectEntity.GetVertex(0).GetScreenX(0.0f, width) : 0.0f;
			float posY = m_HelperRectEntity != null ? m_HelperRectEntity.GetVertex(0).GetScreenY(0.0f, height) : 0.0f;

			// Event types are matched by number and then cast, so an event whose class does not
			// match its type number is ignored.
			if (event_.GetType() == (int)Event.CoreEventType.POINTER_PRESS)
			{
				PointerPressEvent ppe = event_ as PointerPressEvent;
				if (ppe != null)
				{
					// A press starts a drag when it falls inside the helper rectangle. For a
					// vertical slider it also starts one when it lies between the extents on Y and
					// within the helper's width from vertex 0 on X; for a horizontal slider the
					// axes swap. The slider then jumps to the pressed coordinate.
					if (m_HelperRectEntity != null && (m_HelperRectEntity.ContainsPoint(0.0f, 0.0f, width, height, ppe.GetX(), ppe.GetY()) ||
					    (m_SliderType == SliderType.SLIDERTYPE_VERTICAL && ppe.GetY() >= m_Min && ppe.GetY() <= m_Max && ppe.GetX() >= posX && ppe.GetX() <= posX + m_HelperRectEntity.GetWidth(0.0f, width)) ||
					    (m_SliderType == SliderType.SLIDERTYPE_HORIZONTAL && ppe.GetX() >= m_Min && ppe.GetX() <= m_Max && ppe.GetY() >= posY && ppe.GetY() <= posY + m_HelperRectEntity.GetHeight(0.0f, height))))

					{
						m_Pressed = true;
						if (m_SliderType == SliderType.SLIDERTYPE_HORIZONTAL)
						{
							SetPosition(ppe.GetX());
						}
						else if (m_SliderType == SliderType.SLIDERTYPE_VERTICAL)
						{
							SetPosition(ppe.GetY());
						}
					}
				}
			}
			else if (event_.GetType() == (int)Event.CoreEventType.POINTER_MOVE)
			{
				PointerMoveEvent pme = event_ as PointerMoveEvent;
				if (pme != null)
				{
					if (m_Pressed)
					{
						if (m_SliderType == SliderType.SLIDERTYPE_HORIZONTAL)
						{
							SetPosition(pme.GetX());
						}
						else if (m_SliderType == SliderType.SLIDERTYPE_VERTICAL)
						{
							SetPosition(pme.GetY());
						}
					}
				}
			}
			else if (event_.GetType() == (int)Event.CoreEventType.POINTER_RELEASE)
			{
				PointerReleaseEvent pme = event_ as PointerReleaseEvent;
				if (pme != null)
				{
					if (m_Pressed)
					{
						// Release applies the final coordinate before ending the drag.
						m_Pressed = false;
						if (m_SliderType == SliderType.SLIDERTYPE_HORIZONTAL)
						{
							SetPosition(pme.GetX());
						}
						else if (m_SliderType == SliderType.SLIDERTYPE_VERTICAL)
						{
							SetPosition(pme.GetY());
						}
					}
				}
			}
			else if (event_.GetType() == (int)Event.CoreEventType.POINTER_CANCEL)
			{
				// Cancel ends the drag without applying a coordinate, leaving the position from
				// the last move.
				m_Pressed = false;
			}
		}

		public SliderType GetType() { return m_SliderType; }

		private void UpdatePosition()
		{
			// We receive the normalised values 0.0f to 1.0f between the min and max coords
			// We need to calculate the actual coord
			float normalisedInExtents = general.math.MathUtilities.Lerp(m_CurrentNormalisedPosition, m_Min, m_Max);

			// The offset is cleared before vertex 0 is read, so the measurement is taken with no
			// offset applied and the new offset is computed from that base.
			m_SliderButtonEntity.SetAnchorOffset(0.0f, 0.0f);
			if (m_SliderType == SliderType.SLIDERTYPE_HORIZONTAL)
			{
				float screenPosition = m_SliderButtonEntity.GetVertex(0).GetScreenX(0.0f, cynovik.app.Application.GetApplication().GetM3GView().GetWidth());
				// Example: view width 1000, extents 100 to 300, position 0.75 and vertex 0 at 100
				// give a target of 250, a difference of 150 and an offset of 0.15. With the
				// midpoint option, half the button's width is subtracted from the difference
				// first.
				float screenPosMinusCurrentPos = normalisedInExtents - screenPosition;
				if (m_UseEntityMidPoint) { screenPosMinusCurrentPos = screenPosMinusCurrentPos - (m_SliderButtonEntity.GetWidth() / 2.0f); }
				float screenPosAsNormalisedFraction = screenPosMinusCurrentPos / cynovik.app.Application.GetApplication().GetM3GView().GetWidth();
				m_SliderButtonEntity.SetAnchorOffset(screenPosAsNormalisedFraction, 0.0f);
				// The helper rectangle moves by the same offset, so the press hit test, which
				// reads its vertex 0, follows the button.
				if (m_HelperRectEntity != null) { m_HelperRectEntity.SetAnchorOffset(screenPosAsNormalisedFraction, 0.0f); }
			}
			else if (m_SliderType == SliderType.SLIDERTYPE_VERTICAL)
			{
				float screenPosition = m_SliderButtonEntity.GetVertex(0).GetScreenY(0.0f, cynovik.app.Application.GetApplication().GetM3GView().GetHeight());
				float screenPosMinusCurrentPos = normalisedInExtents - screenPosition;
				if (m_UseEntityMidPoint) { screenPosMinusCurrentPos = screenPosMinusCurrentPos - (m_SliderButtonEntity.GetHeight() / 2.0f); }
				float screenPosAsNormalisedFraction = screenPosMinusCurrentPos / cynovik.app.Application.GetApplication().GetM3GView().GetHeight();
				m_SliderButtonEntity.SetAnchorOffset(0.0f, screenPosAsNormalisedFraction);
				if (m_HelperRectEntity != null) { m_HelperRectEntity.SetAnchorOffset(0.0f, screenPosAsNormalisedFraction); }
			}
		}

	}
}
