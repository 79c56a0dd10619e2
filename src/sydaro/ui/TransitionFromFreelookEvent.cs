/*
 * A UI event for leaving freelook. The parameterless form passes a value of 0.
 */
using cynovik;

namespace sydaro.ui
{

public class TransitionFromFreelookEvent : UIEvent
{	
	public TransitionFromFreelookEvent() : this(0)
    {
	}

	public TransitionFromFreelookEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_TRANSITION_FROM_FREELOOK, "_TransitionFromFreelookEventName", value) 
    {
    }
}
}
