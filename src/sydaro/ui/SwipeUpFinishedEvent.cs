/*
 * A swipe event for an upward swipe finishing, with pointer and position.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeUpFinishedEvent : SwipeEvent
{	
	public SwipeUpFinishedEvent(int pointerNum, float x, float y_) : base(sydaro.GameEvent.GameEvent.SWIPE_UP_FINISHED, "_SwipeUpFinishedEvent", pointerNum, x, y_)
    {
	}
}
}
