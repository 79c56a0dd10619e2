/*
 * A career-change UI event carrying the previous and next career indices.
 */
using cynovik;

namespace sydaro.ui
{

public class ChangedCareerItemEvent : cynovik.BaseEvent
{
	
	public int m_PreviousCareer;
	public int m_NextCareer;

	public ChangedCareerItemEvent(int previousCareer, int nextCareer) : base((int)sydaro.GameEvent.GameEvent.UI_CHANGE_CAREER, "_ChangedCareerItemEvent")
	{
		m_PreviousCareer = previousCareer;
		m_NextCareer = nextCareer;
	}
}
}
