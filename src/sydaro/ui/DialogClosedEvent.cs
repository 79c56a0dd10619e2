/*
 * A dialog-closed UI event. The parameterless form passes a value of 0.
 */
using cynovik;

namespace sydaro.ui
{

public class DialogClosedEvent : UIEvent
{	
	public DialogClosedEvent() : this(0)
    {
	}

	public DialogClosedEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_DIALOG_CLOSED, "_DialogClosedEvent", value) 
    {
    }
}
}
