/*
 * A UI event raised with the UI_SHOWROOM_ACCEPT type. The default value is 0.
 */
using cynovik;

namespace sydaro.ui
{

public class TransitionToMainMenuAcceptEvent : UIEvent
{	
	public TransitionToMainMenuAcceptEvent() : this(0)
    {
	}

	public TransitionToMainMenuAcceptEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_SHOWROOM_ACCEPT, "TransitionToMainMenuAcceptEventName", value) 
    {
    }
}
}
