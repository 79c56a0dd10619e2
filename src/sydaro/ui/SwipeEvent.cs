/*
 * A named swipe event carrying the pointer number and the x, y position. Subclasses fix the type
 * and name.
 */
using cynovik;

namespace sydaro.ui
{

public class SwipeEvent : cynovik.BaseEvent
{
	
	public int m_PointerNum;
    
    public float m_X;
    
    public float m_Y;

    public SwipeEvent(sydaro.GameEvent.GameEvent Type, string Name, int pointerNum, float x, float y) : base((int)Type, Name) 
    {
        m_PointerNum = pointerNum;
        m_X = x;
        m_Y = y;
	}
}
}
