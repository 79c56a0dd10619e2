/*
 * A swipe event for a rightward swipe starting, with pointer and position.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeRightStartedEvent : SwipeEvent
{	
	public SwipeRightStartedEvent(int pointerNum, float x, float y_) : base(sydaro.GameEvent.GameEvent.SWIPE_RIGHT_STARTED, "_SwipeRightStartedEvent", pointerNum, x, y_)
    {
	}
}
}
