/*
 * A swipe event for a leftward swipe starting, with pointer and position.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeLeftStartedEvent : SwipeEvent
{	
	public SwipeLeftStartedEvent(int pointerNum, float x, float y_) : base(sydaro.GameEvent.GameEvent.SWIPE_LEFT_STARTED, "_SwipeLeftStartedEvent", pointerNum, x, y_)
    {
	}
}
}
