/*
 * A screen-transition event carrying the source and target screen ids as integers.
 */
using cynovik;

namespace sydaro.ui
{

public class ScreenTransitionEvent : cynovik.BaseEvent
{
	
	public int m_ScreenFrom;
	public int m_ScreenTo;

	public ScreenTransitionEvent(int screenFrom, int screenTo) : base((int)sydaro.GameEvent.GameEvent.UI_SCREEN_TRANSITIONED, "_ScreenTransitionEvent")
	{
		m_ScreenFrom = screenFrom;
		m_ScreenTo = screenTo;
	}
}
}
