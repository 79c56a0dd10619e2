/*
 * Passes one event along a chain of handlers and records whether it was handled; every Dispatch
 * call is skipped once an earlier handler has returned true.
 */
namespace cynovik
{
	public struct EventDispatch
	{
		public delegate bool DispathEventToTypeCallback(Event event_);

		private bool m_Handled;
		private Event m_Event;

		public EventDispatch(Event event_)
		{
			// As a struct, each copy carries its own handled flag.
			m_Handled = false;
			m_Event = event_;
		}

		public void Dispatch(IEventListener listener)
		{
			if (!m_Handled)
			{
				m_Handled = listener.OnEvent(m_Event);
			}
		}

		public void Dispatch<T>(T obj, DispathEventToTypeCallback callback, Event.CoreEventType requiredEventType) 
			where T : class
		{
			if(m_Handled)
			{
				return;
			}

			// Only a handler whose required type, cast to int, equals the event's type runs.
			if((int)requiredEventType == m_Event.GetType())
			{
				m_Handled = callback(m_Event);
			}
		}

		public void Dispatch<T>(T obj, DispathEventToTypeCallback callback, sydaro.GameEvent.GameEvent requiredEventType) 
			where T : class
		{
			if(m_Handled)
			{
				return;
			}

			if((int)requiredEventType == m_Event.GetType())
			{
				m_Handled = callback(m_Event);
			}
		}

		public bool GetResult()
		{
			return m_Handled;
		}

		public void SetResult(bool handled)
		{
			m_Handled = handled;
		}
	}
}
