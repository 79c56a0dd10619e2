/*
 * A swipe event for a leftward swipe finishing, with pointer and position.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeLeftFinishedEvent : SwipeEvent
{	
	public SwipeLeftFinishedEvent(int pointerNum, float x, float y_) : base(sydaro.GameEvent.GameEvent.SWIPE_LEFT_FINISHED, "_SwipeLeftFinishedEvent", pointerNum, x, y_)
    {
	}
}
}
