/*
 * A UI event for entering freelook. The parameterless form passes a value of 0.
 */
using cynovik;

namespace sydaro.ui
{

public class TransitionToFreelookEvent : UIEvent
{	
	public TransitionToFreelookEvent() : this(0)
    {
	}

	public TransitionToFreelookEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_TRANSITION_TO_FREELOOK, "_TransitionToFreelookEventName", value) 
    {
    }
}
}
