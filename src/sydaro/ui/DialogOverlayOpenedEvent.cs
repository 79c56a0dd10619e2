/*
 * A dialog-overlay-opened UI event. The parameterless form passes a value of 0.
 */
using cynovik;

namespace sydaro.ui
{

public class DialogOverlayOpenedEvent : UIEvent
{	
	public DialogOverlayOpenedEvent() : this(0)
    {
	}

	public DialogOverlayOpenedEvent(float value) : base(sydaro.GameEvent.GameEvent.UI_DIALOG_OVERLAY_OPENED, "_DialogOverlayOpenedEvent", value) 
    {
    }
}
}
