using cynovik;
using cynovik.ui;

namespace general.ui
{
	// A button that a pointer presses by touching it or by sliding onto it, and lets go of by lifting off or sliding away.
	public class SloppyButton : Widget
	{
		public delegate void PointerMoveInHandler();
		public delegate void PointerMoveOutHandler();

		public enum SloppyButtonState
		{
			STATE_RELEASED,
			STATE_PRESSED
		}

		private PointerMoveInHandler m_PointerMoveInHandler;
		private PointerMoveOutHandler m_PointerMoveOutHandler;
		private SloppyButtonState m_State;
		/// <summary>
		/// -1 while released; while pressed, the pointer that pressed, so only that pointer can
		/// release it.
		/// </summary>
		private int m_PointerId;

		public SloppyButton(string name)
			: base(name)
		{
			m_State = SloppyButtonState.STATE_RELEASED;
			m_PointerId = -1;
		}

		public void SetPointerMoveInHandler(PointerMoveInHandler handler)
		{
			m_PointerMoveInHandler = handler;
		}

		public void SetPointerMoveOutHandler(PointerMoveOutHandler handler)
		{
			m_PointerMoveOutHandler = handler;
		}

		public SloppyButtonState GetState()
		{
			return m_State;
		}

		public int GetPointerId()
		{
			return m_PointerId;
		}

		public void ForceRelease()
		{
			// Does nothing while released, so the move-out handler runs once per press.
			if (m_State == SloppyButtonState.STATE_PRESSED)
			{
				m_State = SloppyButtonState.STATE_RELEASED;
				m_PointerId = -1;
				if (m_PointerMoveOutHandler != null)
				{
					m_PointerMoveOutHandler();
				}
			}
		}

		public override bool OnEvent(Event event_)
		{
			PointerEvent pointerEvent = event_ as PointerEvent;
			if (pointerEvent == null)
			{
				return false;
			}

			bool inside = GetBounds().Contains(pointerEvent.GetX(), pointerEvent.GetY());
			int type = event_.GetType();

			// Move counts as press, so a pointer sliding in from outside presses the button; while
			// pressed, other pointers are ignored.
			if (type == (int)Event.CoreEventType.POINTER_PRESS || type == (int)Event.CoreEventType.POINTER_MOVE)
			{
				if (m_State == SloppyButtonState.STATE_RELEASED && inside)
				{
					m_State = SloppyButtonState.STATE_PRESSED;
					m_PointerId = pointerEvent.GetPointer();
					if (m_PointerMoveInHandler != null)
					{
						m_PointerMoveInHandler();
					}
				}
				else if (m_State == SloppyButtonState.STATE_PRESSED && m_PointerId == pointerEvent.GetPointer() && !inside)
				{
					// Sliding the owning pointer out releases with no release event.
					ForceRelease();
				}
			}
			else if (type == (int)Event.CoreEventType.POINTER_RELEASE || type == (int)Event.CoreEventType.POINTER_CANCEL)
			{
				// Release and cancel are handled alike; lifting off inside only triggers the
				// move-out handler.
				if (m_State == SloppyButtonState.STATE_PRESSED && m_PointerId == pointerEvent.GetPointer())
				{
					ForceRelease();
				}
			}

			// Always false, even for events it acted on.
			return false;
		}
	}
}
