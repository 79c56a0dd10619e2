/*
 * A swipe event for an upward swipe starting, with pointer and position.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeUpStartedEvent : SwipeEvent
{	
	public SwipeUpStartedEvent(int pointerNum, float x, float y_) : base(sydaro.GameEvent.GameEvent.SWIPE_UP_STARTED, "_SwipeUpStartedEvent", pointerNum, x, y_)
    {
	}
}
}
