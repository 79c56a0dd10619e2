/*
 * A swipe event for a downward swipe finishing, with pointer and position.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeDownFinishedEvent : SwipeEvent
{	
	public SwipeDownFinishedEvent(int pointerNum, float x, float y_) : base(sydaro.GameEvent.GameEvent.SWIPE_DOWN_FINISHED, "_SwipeDownFinishedEvent", pointerNum, x, y_)
    {
	}
}
}
