/*
 * A dialog-opened UI event. The parameterless form passes a value of 0.
 */
using cynovik;

namespace sydaro.ui
{

public class DialogOpenedEvent : UIEvent
{	
	public DialogOpenedEvent() : this(0)
    {
	}

	public DialogOpenedEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_DIALOG_OPENED, "_DialogOpenedEvent", value) 
    {
    }
}
}
