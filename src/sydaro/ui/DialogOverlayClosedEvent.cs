/*
 * A dialog-overlay-closed UI event. The parameterless form passes a value of 0.
 */
using cynovik;

namespace sydaro.ui
{

public class DialogOverlayClosedEvent : UIEvent
{	
	public DialogOverlayClosedEvent() : this(0)
    {
	}

	public DialogOverlayClosedEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_DIALOG_OVERLAY_CLOSED, "_DialogOverlayClosedEvent", value) 
    {
    }
}
}
