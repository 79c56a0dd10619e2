using System.Threading;

namespace cynovik
{
	// A lock that one thread takes and another may release.
	public class ThreadLock
	{
		private SemaphoreSlim m_Semaphore = new SemaphoreSlim(1, 1);

		public void Lock()
		{
			m_Semaphore.Wait();
		}

		public bool TryLock()
		{
			return m_Semaphore.Wait(0);
		}

		public void Unlock()
		{
			if (m_Semaphore.CurrentCount == 0)
			{
				m_Semaphore.Release();
			}
		}
	}

	// A shared state value that threads wait on and hand over to each other.
	public class ThreadMonitor
	{
		private int m_Value;

		public ThreadMonitor(int value)
		{
			m_Value = value;
		}

		public void Set(int value)
		{
			lock (this)
			{
				m_Value = value;
				Monitor.PulseAll(this);
			}
		}

		public int Get()
		{
			lock (this)
			{
				return m_Value;
			}
		}

		// Block until the state is 'expected', then set it to 'next'.
		public void Wait(int expected, int next)
		{
			lock (this)
			{
				while (m_Value != expected)
				{
					Monitor.Wait(this);
				}
				m_Value = next;
				Monitor.PulseAll(this);
			}
		}

		// If the state is 'expected', set it to 'next' and return true.
		public bool Poll(int expected, int next)
		{
			lock (this)
			{
				if (m_Value != expected)
				{
					return false;
				}
				m_Value = next;
				Monitor.PulseAll(this);
				return true;
			}
		}
	}
}
