/*
 * A UI event for moving to the main menu. The parameterless form passes a value of 0.
 */
using cynovik;

namespace sydaro.ui
{

public class TransitionToMainMenuEvent : UIEvent
{	
	public TransitionToMainMenuEvent() : this(0)
    {
	}

	public TransitionToMainMenuEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_TRANSITION_MAIN_MENU, "_TransitionToMainMenuEvent", value) 
    {
    }
}
}
