/*
 * A named event carrying the racer car's new colour as a cynovik.Color field.
 */
using cynovik;

namespace sydaro.ui
{

public class RacerCarColourChanged : cynovik.BaseEvent 
{
	public cynovik.Color m_Color;

	public RacerCarColourChanged(cynovik.Color color) : base((int)sydaro.GameEvent.GameEvent.UI_RACER_CAR_COLOR_CHANGED, "_RacerCarColourChanged") {
		m_Color = color;
	}
}
}
