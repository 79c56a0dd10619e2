/*
 * A named UI event carrying one private float value, which defaults to 0.
 */
using cynovik;

namespace sydaro.ui
{

public class UIEvent : cynovik.BaseEvent
{
	/// <summary>
	/// No member shown here reads this value back.
	/// </summary>
	private float m_Value;
	
	public UIEvent(sydaro.GameEvent.GameEvent Type, string Name) : this(Type, Name, 0)
    {
	}

	public UIEvent(sydaro.GameEvent.GameEvent Type, string Name, float value) : base((int)Type, Name) 
    {
		m_Value = value;
	}
}
}
