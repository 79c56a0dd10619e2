/*
 * A swipe event for a downward swipe starting, with pointer and position.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeDownStartedEvent : SwipeEvent
{	
	public SwipeDownStartedEvent(int pointerNum, float x, float y_) : base(sydaro.GameEvent.GameEvent.SWIPE_DOWN_STARTED, "_SwipeDownStartedEvent", pointerNum, x, y_)
    {
	}
}
}
