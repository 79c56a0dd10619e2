using System.Collections.Generic;

namespace cynovik
{
	// Hands the platform's calls to the application. When the run loop has its own thread, the calls that must
	// run on it are queued and played on the next Flush.
	public class BufferedPlatformDelegate : IPlatformDelegate
	{
		private delegate void Call();

		private IPlatformDelegate m_Target;
		private bool m_Buffered;
		private List<Call> m_Calls = new List<Call>();

		public BufferedPlatformDelegate(IPlatformDelegate target)
		{
			m_Target = target;
		}

		public void SetBuffered(bool buffered)
		{
			m_Buffered = buffered;
		}

		public void Flush()
		{
			List<Call> calls;
			lock (m_Calls)
			{
				calls = new List<Call>(m_Calls);
				m_Calls.Clear();
			}
			foreach (Call call in calls)
			{
				call();
			}
		}

		private void Post(Call call)
		{
			if (!m_Buffered)
			{
				call();
				return;
			}
			lock (m_Calls)
			{
				m_Calls.Add(call);
			}
		}

		public void OnCreate() { Post(m_Target.OnCreate); }
		public void OnDestroy() { Post(m_Target.OnDestroy); }
		public void OnActivate() { Post(m_Target.OnActivate); }
		public void OnDeactivate() { Post(m_Target.OnDeactivate); }
		public void OnSuspend() { Post(m_Target.OnSuspend); }
		public void OnResume() { Post(m_Target.OnResume); }
		public void OnMemoryWarning() { Post(m_Target.OnMemoryWarning); }
		public void OnOrientationChange() { Post(m_Target.OnOrientationChange); }
		public void OnMusicPlayerStateChange() { Post(m_Target.OnMusicPlayerStateChange); }

		public void OnDestroyThreadUnsafe() { m_Target.OnDestroyThreadUnsafe(); }
		public void OnActivateThreadUnsafe() { m_Target.OnActivateThreadUnsafe(); }
		public void OnDeactivateThreadUnsafe() { m_Target.OnDeactivateThreadUnsafe(); }
		public void OnSuspendThreadUnsafe() { m_Target.OnSuspendThreadUnsafe(); }
		public void OnResumeThreadUnsafe() { m_Target.OnResumeThreadUnsafe(); }
	}

	// Queues the events that arrive on the platform's thread and hands them to the listener on Flush.
	public class BufferedEventListener : IEventListener
	{
		private IEventListener m_Listener;
		private List<Event> m_Events = new List<Event>();

		public BufferedEventListener(IEventListener listener)
		{
			m_Listener = listener;
		}

		public bool OnEvent(Event event_)
		{
			lock (m_Events)
			{
				m_Events.Add(event_.Clone());
			}
			return true;
		}

		public void Flush()
		{
			List<Event> events;
			lock (m_Events)
			{
				events = new List<Event>(m_Events);
				m_Events.Clear();
			}
			foreach (Event e in events)
			{
				m_Listener.OnEvent(e);
			}
		}
	}
}
