/*
 * A UI event raised with the UI_SHOWROOM_DECLINE type. The default value is 0.
 */
using cynovik;

namespace sydaro.ui
{

public class TransitionToMainMenuDeclineEvent : UIEvent
{	
	public TransitionToMainMenuDeclineEvent() : this(0)
    {
	}

	public TransitionToMainMenuDeclineEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_SHOWROOM_DECLINE, "TransitionToMainMenuDeclineEventName", value) 
    {
    }
}
}
