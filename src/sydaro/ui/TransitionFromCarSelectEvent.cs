/*
 * A UI event for leaving car select. The parameterless form passes a value of 0.
 */
using cynovik;

namespace sydaro.ui
{

public class TransitionFromCarSelectEvent : UIEvent
{	
	public TransitionFromCarSelectEvent() : this(0)
    {
	}

	public TransitionFromCarSelectEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_TRANSITION_FROM_CARSELECT, "_TransitionFromCarSelectEventName", value) 
    {
    }
}
}
