/*
 * A UI event for entering car select. The default value is 0.
 */
using cynovik;

namespace sydaro.ui
{

public class TransitionToCarSelectEvent : UIEvent
{	
	public TransitionToCarSelectEvent() : this(0)
    {
	}

	public TransitionToCarSelectEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_TRANSITION_TO_CARSELECT, "_TransitionToCarSelectEventName", value) 
    {
    }
}
}
