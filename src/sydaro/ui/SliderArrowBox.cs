//-----------------------------------------------------------------------------

using System;
using cynovik;
using cynovik.layout;
using cynovik.ui;

//------------------------------------------------------------------------

namespace sydaro.ui
{
/// <summary>
/// A horizontal slider built from a minus button, a plus button and a bar whose fill shows a value
/// from 0 to 1. The buttons step the value, holding a button pushes it to the end, and dragging on
/// the bar sets it directly. The value eases toward its target through an interpolator that
/// OnUpdate advances each frame. SetLayout and SetParentLayoutRect must be called before input is
/// handled, because they supply the sub-layouts and the bar area that is hit-tested.
/// </summary>
public class SliderArrowBox
{
//------------------------------------------------------------------------

private const float SLIDER_INCREMENT = 0.05f;
/// <summary>
/// Time in seconds that a button has to stay held before the slider jumps to 0 or 1.
/// </summary>
private const float MIN_MAX_HOLD_TIME_SECS = 1.5f;

private Layout m_Layout;
private Button m_LeftButton;
private Button m_RightButton;
private float m_LeftButtonDownTimeSecs;
private float m_RightButtonDownTimeSecs;
private FloatRectangle m_SliderExtents;
private FloatRectangle m_ParentLayoutRect;
private InterpolatorFloat m_SliderPosition;
private SubLayout m_SliderSubLayout;
/// <summary>
/// Set only when a press starts inside the bar, so moves and releases count as a drag only after
/// such a press.
/// </summary>
private bool m_WasPressed;
private bool m_IsDisabled;
private SliderCallback m_SliderChangedCallback;

//------------------------------------------------------------------------

public SliderArrowBox()
{
	m_LeftButton = new Button();
	m_RightButton = new Button();
	m_LeftButtonDownTimeSecs = MIN_MAX_HOLD_TIME_SECS;
	m_RightButtonDownTimeSecs = MIN_MAX_HOLD_TIME_SECS;
    m_Layout = new Layout();
    m_SliderSubLayout = null;
    m_WasPressed = false;
    m_SliderPosition = new InterpolatorFloat(0.0f);
}

public void SetDisabled(bool disabled)
{
	m_IsDisabled = disabled;
	if(m_LeftButton != null && m_RightButton != null)
	{
		m_LeftButton.SetEnabled(!m_IsDisabled);
		m_RightButton.SetEnabled(!m_IsDisabled);
	}
}

public void OnEvent(Event event_)
{
  if(m_Layout != null && !m_IsDisabled)
  {
    // Are the buttons presses ?
    if(m_LeftButton.OnEvent(event_))
    {
      // The buttons see the event first; if either one takes it, the event is not also checked
      // against the bar.
      DecrementPosition();
      return;
    }
    else if(m_RightButton.OnEvent(event_))
    {
      IncrementPosition();
      return;
    }

    switch(event_.GetType())
    {
		case (int)Event.CoreEventType.POINTER_PRESS:
			{
				PointerPressEvent ppe = event_ as PointerPressEvent;

				// m_SliderExtents is the bar area worked out in SetParentLayoutRect.
				if(ppe != null && m_SliderExtents.ContainsPoint((float)ppe.GetX(), (float)ppe.GetY()))
				{
					// Pressed on the slider track
					m_WasPressed = true;
				}
			}
      break;

		case (int)Event.CoreEventType.POINTER_MOVE:
			{
				PointerMoveEvent pme = event_ as PointerMoveEvent;

				// Example: with the bar at Left 100 and Width 200, a move to x = 150 sets the
				// position to (150 - 100) / 200 = 0.25.
				if(pme != null && m_WasPressed && m_SliderExtents.ContainsPoint((float)pme.GetX(), (float)pme.GetY()))
				{
					// We are over the track
					SetNormalisedSliderPosition(((float)pme.GetX() - m_SliderExtents.Left)/m_SliderExtents.Width);
				}
			}
		break;

		case (int)Event.CoreEventType.POINTER_RELEASE:
			{
				PointerReleaseEvent pre = event_ as PointerReleaseEvent;

				// Leaving the bar before release keeps the last dragged value, but the sound still
				// plays.
				if(pre != null && m_WasPressed)
				{
					if(m_SliderExtents.ContainsPoint((float)pre.GetX(), (float)pre.GetY()))
					{
						SetNormalisedSliderPosition(((float)pre.GetX() - m_SliderExtents.Left)/m_SliderExtents.Width);
					}
					PlayUISound();
				}
				m_WasPressed = false;
			}
		break;

		case (int)Event.CoreEventType.POINTER_CANCEL:
				// A cancelled pointer ends the drag without changing the value.
				m_WasPressed = false;
			break;
		}
	}
}

//-----------------------------------------------------------------------------

public void OnUpdate(Timestep timestep)
{
	if(m_IsDisabled && m_LeftButton != null && m_RightButton != null)
	{
		// While disabled, the up colour is applied to both buttons again each frame.
		m_LeftButton.SetUpUIEntityColour(m_LeftButton.GetUpUIEntityColour());
		m_RightButton.SetUpUIEntityColour(m_RightButton.GetUpUIEntityColour());
	}

    // The interpolator is advanced before the bar is redrawn, so the bar shows this frame's eased
    // value.
    m_SliderPosition.OnUpdate(timestep);
    UpdateSliderPosition();

	if(m_LeftButton.IsDown())
	{
		// The countdown stops once it goes below zero, so the jump to 0 happens once per hold and
		// is not repeated every frame.
		if(m_LeftButtonDownTimeSecs > 0.0f)
		{
			m_LeftButtonDownTimeSecs -= timestep.GetSeconds();
			
			if(m_LeftButtonDownTimeSecs < 0.0f)
			{
				SetNormalisedSliderPosition(0.0f);
			}
		}
	}
	else
	{
		// Releasing the button resets the countdown, so the next hold has to last the full 1.5
		// seconds again.
		m_LeftButtonDownTimeSecs = MIN_MAX_HOLD_TIME_SECS;
	}

	if(m_RightButton.IsDown())
	{
		if(m_RightButtonDownTimeSecs > 0.0f)
		{
			m_RightButtonDownTimeSecs -= timestep.GetSeconds();
			
			if(m_RightButtonDownTimeSecs < 0.0f)
			{
				SetNormalisedSliderPosition(1.0f);
			}
		}
	}
	else
	{
		m_RightButtonDownTimeSecs = MIN_MAX_HOLD_TIME_SECS;
	}
}

//-----------------------------------------------------------------------------

public void SetUpUIEntityColour(Color color)
{
	SetUpUIEntityColour(color, false);
}
public void SetUpUIEntityColour(Color color, bool forceColorForUpState)
{
	if(m_LeftButton != null && m_RightButton != null)
	{
		m_LeftButton.SetUpUIEntityColour(color, forceColorForUpState);
		m_RightButton.SetUpUIEntityColour(color, forceColorForUpState);
	}

	// The bar frames are recoloured only when the colour is forced and a bar sub-layout exists.
	if(forceColorForUpState && m_SliderSubLayout != null)
	{
		m_Layout.SetColoredEntityColor("MIDDLE_FRAME_0", color);
		m_Layout.SetColoredEntityColor("MIDDLE_FRAME_1", color);
		m_Layout.SetColoredEntityColor("MIDDLE_FRAME_2", color);
	}
}

//-----------------------------------------------------------------------------

public void SetLayout(Layout layout)
{    
    m_Layout = layout;

    if(m_Layout != null)
    {
        // The buttons and the bar are found by the sub-layout names BTN_MINUS, BTN_PLUS and
        // BAR_FILL.
        m_LeftButton.SetSubLayout(m_Layout.GetSubLayout("BTN_MINUS"));
        m_LeftButton.SetupDefaultEntities();
        m_LeftButton.SetDownEntity("MINUS");
		m_LeftButton.SetSelected(false);

		m_RightButton.SetSubLayout(m_Layout.GetSubLayout("BTN_PLUS"));
        m_RightButton.SetupDefaultEntities();
        m_RightButton.SetDownEntity("PLUS");
		m_RightButton.SetSelected(false);

		m_SliderSubLayout = m_Layout.GetSubLayout("BAR_FILL");

        UpdateSliderPosition();
    }
}

//-----------------------------------------------------------------------------

public void SetParentLayoutRect(FloatRectangle parentLayoutRect)
{
    if(m_LeftButton != null && m_RightButton != null && m_Layout != null)
    {
		m_LeftButton.SetParentLayoutRect(parentLayoutRect);
		m_RightButton.SetParentLayoutRect(parentLayoutRect);
		// Both the hit area of the bar and the rectangle used to draw it come from this parent
		// rectangle.
		m_SliderExtents = m_Layout.GetEntityRect("BAR_FILL", parentLayoutRect.Left, parentLayoutRect.Top, parentLayoutRect.Width, parentLayoutRect.Height);
        m_ParentLayoutRect = parentLayoutRect;		
    }
}

//-----------------------------------------------------------------------------

public void SetNormalisedSliderPosition(float normalisedSliderPosition)
{
	SetNormalisedSliderPosition(normalisedSliderPosition, true);
}

public void SetNormalisedSliderPosition(float normalisedSliderPosition, bool playChangedCallback)
{
	float currentPosition = m_SliderPosition.GetTargetValue();
	// The target is clamped to 0 through 1 and eased there with smooth interpolation; 100 is
	// passed as the duration argument.
	m_SliderPosition.SetTargetValue(cynovik.math.math.clamp(normalisedSliderPosition, 0.0f, 1.0f), 100, InterpolationType.INTERP_Smooth);

	// The callback runs only when the clamped target actually changes. Example: pressing plus at
	// 1.0 leaves the target at 1.0, so no callback is sent.
	if(playChangedCallback && m_SliderPosition.GetTargetValue() != currentPosition && m_SliderChangedCallback != null)
	{
		m_SliderChangedCallback();
	}
	UpdateSliderPosition();
}

public float GetNormalisedSliderPosition()
{
	// Returns the target value, not the value shown while the bar is still easing.
	return m_SliderPosition.GetTargetValue();
}

public void SetChangedCallback(SliderCallback callback)
{
	m_SliderChangedCallback = callback;
}

private void UpdateSliderPosition()
{
    if(m_SliderSubLayout != null)
    {
        // Draws the bar with the current interpolated value, which can lag behind the target.
        LayoutLayer.UpdateSubLayoutBar(m_SliderSubLayout, m_SliderPosition.GetValue(), m_ParentLayoutRect);
    }
}

//-----------------------------------------------------------------------------

private void IncrementPosition()
{
    // Each press moves the slider by 0.05, so going from 0 to 1 takes 20 presses.
    SetNormalisedSliderPosition(Math.Min(m_SliderPosition.GetTargetValue() + SLIDER_INCREMENT, 1.0f));
	PlayUISound();
    UpdateSliderPosition();
}

//-----------------------------------------------------------------------------

private void DecrementPosition()
{
    SetNormalisedSliderPosition(Math.Max(m_SliderPosition.GetTargetValue() - SLIDER_INCREMENT, 0.0f));
	PlayUISound();
    UpdateSliderPosition();
}

private void PlayUISound()
{
	// The toggle sound object is created and not kept.
	new sydaro.sound.Sound(sydaro.sound.SoundLoader.GetUISoundToggle(), new bullet.btVector3(), 
		true);
}

//-----------------------------------------------------------------------------
} // class SliderArrowBox
} // namespace sydaro.ui
