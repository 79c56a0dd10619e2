namespace cynovik
{
	// Drives the application: one update tick and one draw tick per frame.
	public abstract class IRunLoop
	{
		public static IRunLoop CreateRunLoop(IRunLoopDelegate runLoopDelegate)
		{
			return new XnaRunLoop(runLoopDelegate);
		}

		public abstract bool IsThreaded();
		public abstract void Start();
		public abstract void BeginRender();
		public abstract void EndRender(IViewM3G view, IViewM3G presentView);
		public abstract void OnDeactivateThreadUnsafe();
	}

	// The XNA game calls Tick from Game.Update and Draw from Game.Draw on its own thread; XNA presents the frame.
	public class XnaRunLoop : IRunLoop
	{
		private IRunLoopDelegate m_Delegate;
		private bool m_Started;

		public XnaRunLoop(IRunLoopDelegate runLoopDelegate)
		{
			m_Delegate = runLoopDelegate;
		}

		public override bool IsThreaded()
		{
			return false;
		}

		// XNA runs the game as soon as it starts, so the platform's activation comes with the start.
		public override void Start()
		{
			m_Started = true;
			IApplication application = m_Delegate as IApplication;
			if (application != null)
			{
				application.GetPlatformDelegate().OnActivateThreadUnsafe();
			}
		}

		public void Tick()
		{
			if (m_Started)
			{
				IViewGLES.PollAllInput();
				m_Delegate.OnRunLoopTick();
			}
		}

		public void Draw()
		{
			if (m_Started)
			{
				m_Delegate.OnDrawLoopTick();
			}
		}

		public override void BeginRender()
		{
		}

		public override void EndRender(IViewM3G view, IViewM3G presentView)
		{
		}

		public override void OnDeactivateThreadUnsafe()
		{
		}
	}
}
