/*
 * A UI event for entering the career screen. The default value is 0.
 */
using cynovik;

namespace sydaro.ui
{

public class TransitionToCareerEvent : UIEvent
{	
	public TransitionToCareerEvent() : this(0)
    {
	}

	public TransitionToCareerEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_TRANSITION_CAREER, "_TransitionToCareerEvent", value) 
    {
    }
}
}
