/*
 * A swipe event for a rightward swipe finishing, with pointer and position.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeRightFinishedEvent : SwipeEvent
{	
	public SwipeRightFinishedEvent(int pointerNum, float x, float y_) : base(sydaro.GameEvent.GameEvent.SWIPE_RIGHT_FINISHED, "_SwipeRightFinishedEvent", pointerNum, x, y_)
    {
	}
}
}
