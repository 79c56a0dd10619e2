using System;
using microedition.m3g;

namespace cynovik
{
	/// <summary>
	/// Iphone specific implementation, should be fine on WindowsPhone
	/// </summary>
	public class IThread
	{
		public virtual void Run()
		{
		}

		public void Start()
		{
			System.Threading.Thread thread = new System.Threading.Thread(new System.Threading.ParameterizedThreadStart(ThreadImpl.Start));
			thread.Start(this);
		}

		public static void SetName(String name)
		{
		}

		public static void Sleep(float seconds)
		{
			// The cast truncates, so a period under a millisecond, such as 0.0005 s, sleeps 0 ms.
			System.Threading.Thread.Sleep((int)(seconds * 1000.0f));
		}

		public static int GetCurrentThreadID()
		{
			return -1;
		}
	}

	/// <summary>
	/// Base task definition.
	/// This class exists to encapsulate the required platform specific code for
	/// M3G device initialization and shutdown in a thread safe way
	/// </summary>
	public class Task : IThread
	{
		public delegate void RenderFunction(Renderer r);

		enum RenderState
		{
			Idle,
			Requested,
			Busy
		}

		ThreadMonitor m_RenderMonitor;
		RenderFunction m_RenderFunction;

		ThreadLock m_ProgressLock = new ThreadLock();
		float m_Progress;

		long m_SleepSeconds;
		long m_SleepNanoseconds;

		public Task()
			: this(0.01f)
		{
		}

		public override void Run()
		{
			m_RenderMonitor.Poll((int)RenderState.Idle, (int)RenderState.Idle);
		}

		public Task(float sleepPeriod)
		{
			m_RenderMonitor = new ThreadMonitor((int)RenderState.Idle);
			m_SleepSeconds = (long)sleepPeriod;
			// Splits the period into whole seconds and leftover nanoseconds: the default 0.01
			// gives 0 and 10,000,000, which UpdateRender adds back into a 0.01 s sleep.
			m_SleepNanoseconds = (long)((sleepPeriod - m_SleepSeconds) * 1e9f);
		}

		public float GetProgress()
		{
			m_ProgressLock.Lock();
			float ret = m_Progress;
			m_ProgressLock.Unlock();
			return ret;
		}

		public void UpdateRender(Renderer renderer)
		{
			if (m_RenderMonitor.Poll((int)RenderState.Requested, (int)RenderState.Busy))
			{
				if (m_RenderFunction != null)
				{
					m_RenderFunction(renderer);
				}
				// Going back to Idle releases the caller blocked in RunWithRenderer.
				m_RenderMonitor.Set((int)RenderState.Idle);
			}
			else
			{
				Sleep(m_SleepSeconds + m_SleepNanoseconds * 1e-9f);
			}
		}

		/// <summary>
		/// Run a function on the render thread with the renderer pointer
		/// </summary>
		public void RunWithRenderer(RenderFunction func)
		{
			// Claims Busy before replacing m_RenderFunction, marks it Requested, then blocks until
			// the render thread sets Idle again.
			m_RenderMonitor.Wait((int)RenderState.Idle, (int)RenderState.Busy);
			m_RenderFunction = func;
			m_RenderMonitor.Set((int)RenderState.Requested);
			m_RenderMonitor.Wait((int)RenderState.Idle, (int)RenderState.Idle);
		}

		public void SetProgress(float progress)
		{
			m_ProgressLock.Lock();
			m_Progress = progress;

			// At end of load, do lots of garbage collection to free up memory
			if (progress == 1.0f)
			{
				microedition.m3g.Image2D.ClearImage2DLoader();
				System.GC.Collect();
				System.GC.WaitForPendingFinalizers();
			}

			m_ProgressLock.Unlock();
		}
	}
}
