/*
 * A screen-state transition event carrying the current screen and its new state as integers, under
 * the name "_ScreenStateEvent".
 */
using cynovik;

namespace sydaro.ui
{

public class ScreenStateTransitionEvent : cynovik.BaseEvent
{
	
	public int m_CurrentScreen;
	public int m_ScreenState;

	public ScreenStateTransitionEvent(int currentScreen, int screenState) : base((int)sydaro.GameEvent.GameEvent.UI_SCREEN_STATE_TRANSITIONED, "_ScreenStateEvent")
	{
		m_CurrentScreen = currentScreen;
		m_ScreenState = screenState;
	}
}
}
